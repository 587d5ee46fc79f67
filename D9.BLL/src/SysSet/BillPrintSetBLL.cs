/*
 * Handles print settings, print logs and print-count checks, each as one transaction. Each method
 * gets a result object from the StructureMap container and begins a transaction on the DAL's Db
 * inside a CreateDbHelper callback. It then calls the DAL and commits when the result reports
 * success, or rolls back otherwise. The DAL's result replaces the container's object and is what
 * the caller receives.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL;
using D9.DAL.SysSet;
using D9.Interface.Model;
using D9.Model.SysSet;
using StructureMap;
using System.Collections.Generic;

namespace D9.BLL.SysSet
{
    [AutoCreateDALAttribute()]
    public class BillPrintSetBLL : BLLParent<BillPrintSetDAL, BillPrintSetModel>
    {
        public BillPrintSetBLL()
        {
        }

        /// <summary>
        /// 保存打印设置数据
        /// </summary>
        /// <returns></returns>
        public IResultData doSavePrintSetInfo(int ExportRecordPrintCount, List<BillPrintSetModel> data)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(delegate(Task db)
            {
                this.DAL.Db.BeginTransaction();
                // ExportRecordPrintCount and the list of settings are saved in one transaction,
                // which is rolled back as a whole when the DAL reports failure.
                resultData = DAL.SavePrintSetInfo(ExportRecordPrintCount, data);
                if (resultData.IsSuccess)
                    this.DAL.Db.CommitTransaction();
                else
                    this.DAL.Db.RollbackTransaction();
            });
            return resultData;
        }

        /// <summary>
        /// 保存打印日志
        /// </summary>
        /// <param name="pmodel"></param>
        /// <returns></returns>
        public IResultData doSavePrintLog(PrintLogModel pmodel)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(delegate(Task db)
            {
                this.DAL.Db.BeginTransaction();
                resultData = DAL.SavePrintLog(pmodel);
                if (resultData.IsSuccess)
                    this.DAL.Db.CommitTransaction();
                else
                    this.DAL.Db.RollbackTransaction();
            });
            return resultData;
        }

        /// <summary>
        /// 检查打印权限
        /// </summary>
        /// <param name="pmodel"></param>
        /// <returns></returns>
        public IResultData CheckPrintCount(PrintLogModel pmodel)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(delegate(Task db)
            {
                this.DAL.Db.BeginTransaction();
                // A failed check leads to a rollback, so anything the check wrote in this
                // transaction is undone as well; a passed check is committed.
                resultData = DAL.CheckPrintCount(pmodel);
                if (resultData.IsSuccess)
                    this.DAL.Db.CommitTransaction();
                else
                    this.DAL.Db.RollbackTransaction();
            });
            return resultData;
        }
    }
}
