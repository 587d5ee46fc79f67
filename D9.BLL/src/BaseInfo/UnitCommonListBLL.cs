/*
 * Plugs unit-common records into the generic base-info CRUD flow. Add and Update each run the DAL
 * write in a transaction, committing when it returns true and rolling back otherwise. Delete calls
 * the DAL without a transaction. Queries go to a stored procedure, and paging reuses QueryData as
 * the page callback.
 */
using D9.DAL.BaseInfo.ProduceInfo;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web.Script;
using System.Data;
using D9.BLL.SysSet;
using D9.Model.SysSet;
using D9.DAL.SysSet;

namespace D9.BLL.BaseInfo
{
    [Pluggable("UnitCommonListBLL"), AutoCreateDALAttribute()]
    public class UnitCommonListBLL : BaseInfoParent<UnitCommonDAL, UnitCommonModel>
    {
        public override void Add(UnitCommonModel model, ref IResultData reslut)
        {
            // The transaction spans the single SaveData call, so a false return undoes whatever it
            // wrote.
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
        public override void Update(UnitCommonModel model, ref IResultData reslut)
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

        public override void QueryData<T>(T queryFilter, ref IResultData reslut)
        {
            // The as cast leaves req null when the filter is not a HashObject, and that null is
            // passed to the procedure.
            IHashObject req = queryFilter as HashObject;
            reslut.Data = DAL.Db.ExecuteProcedure("UP_BD_QueryUnitCommonCList",req);
        }

        public override void Delete(UnitCommonModel model, ref IResultData reslut)
        {
            reslut.IsSuccess = DAL.DeleteData(model);
            // The message follows IsSuccess: success text on true, failure text otherwise.
            reslut.CustomData = (reslut.IsSuccess == true) ? "删除成功" : "删除失败";
        }
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The pager calls QueryData to fetch rows, so paging uses the same procedure as an
            // unpaged query.
            return new TypeSpPagerSource(_params as IHashObject, QueryData);
        }

        /// <summary>
        /// 查询表数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetData()
        {
            DataTable dt = new DataTable();

            CreateDbHelper(delegate(Task db)
            {
                dt = DAL.GetData();
            });
            return dt;
        }
   

      
    }
}
