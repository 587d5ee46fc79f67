/*
 * Business logic for goods attribute records on PtypeAttributeDAL. Add and Update each run one DAL
 * write in a transaction on DAL.Db, committing or rolling back on its boolean result. Delete calls
 * DeleteData without a transaction. QueryData picks one of two stored procedures from the filter's
 * type entry, and PageDataSource pages through it. The two static or internal helpers open their
 * own task from the session connection string and dispose it after the call.
 */
using System;
using Galbenia.Web.Script;
using D9.BLL;
using D9.DAL.BaseInfo.ProduceInfo;
using D9.Model.BaseInfo;
using D9.Interface.Model;
using StructureMap;
using System.Data;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// 商品属性列表
    /// </summary>
    [Pluggable("PtypeAttributeListBLL")]
    [AutoCreateDAL]
    public class PtypeAttributeListBLL : BaseInfoParent<PtypeAttributeDAL, PtypeAttributeModel>
    {
        override public void Add(PtypeAttributeModel model, ref IResultData reslut)
        {
            DAL.Db.BeginTransaction();

            if (DAL.SaveData(model))
            {
                DAL.Db.CommitTransaction();
                reslut.IsSuccess = true;
            }
            else
            {
                DAL.Db.RollbackTransaction();
                reslut.IsSuccess = false;
            }
        }

        override public void Update(PtypeAttributeModel model, ref IResultData reslut)
        {
            DAL.Db.BeginTransaction();

            if (DAL.UpDateData(model))
            {
                DAL.Db.CommitTransaction();
                reslut.IsSuccess = true;
            }
            else
            {
                DAL.Db.RollbackTransaction();
                reslut.IsSuccess = false;
            }
        }

        override public void Print(IHashObject model, ref IResultData reslut)
        {
            throw new NotImplementedException();
        }

        override public void QueryData<T>(T queryFilter, ref IResultData reslut)
        {
            string sqlName=string.Empty;
            HashObject para = queryFilter as HashObject;
            // type defaults to "color" when absent. Any other value selects
            // UP_BD_QueryPtypeAttributeSList.
            if (para.GetValue<string>("type", "color") == "color")
            {
                sqlName = "UP_BD_QueryPtypeAttributeCList";
            }
            else
            {
                sqlName = "UP_BD_QueryPtypeAttributeSList";
            }
            // The filter HashObject goes to ExecuteProcedure unchanged, type entry included.
            reslut.Data = DAL.Db.ExecuteProcedure(sqlName, para);
        }

        override public void Delete(PtypeAttributeModel model, ref IResultData reslut)
        {
            // CustomData gets a fixed success or failure message matching IsSuccess.
            reslut.IsSuccess = DAL.DeleteData(model);
            reslut.CustomData = reslut.IsSuccess ? "删除成功" : "删除失败";
        }

        override public SpPagerDataSource PageDataSource<T>(T _params)
        {
            return new TypeSpPagerSource(_params, QueryData);
        }


        /// <summary>
        /// 检查要修改的商品属性是否已被使用
        /// 使用 true 未使用 false
        /// </summary>
        public static IResultData CheckDeleteData(PtypeAttributeModel model)
        {
            // Static, so it needs no container-built instance. The factory-created result is
            // replaced by whatever CheckDeleteData returns, and the using block disposes the task
            // after the check.
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            using (Galbenia.Task.Task db = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                result = new PtypeAttributeDAL(db).CheckDeleteData(model);
            }
            return result;
        }

        /// <summary>
        /// Opens a separate task on the session connection string rather than using DAL.Db, and
        /// returns the DAL's table.
        /// </summary>
        internal DataTable GetUpdateData(int Type)
        {
            DataTable result = new DataTable();
            using (Galbenia.Task.Task db = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                result = new PtypeAttributeDAL(db).GetUpdateData(Type);
            }
            return result;
        }
    }
}
