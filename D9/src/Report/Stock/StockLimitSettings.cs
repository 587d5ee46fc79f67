/*
 * Lets users view and edit per-warehouse stock bounds for goods. InitializeContext packs the
 * default filter into Context["obj"], marks the user through IsAllKLimit and preselects warehouse
 * 99999 when that check passes. DataSource pages rows from UP_BD_StockLimitSettings using the same
 * filter keys. SaveRowData is exposed as a web method; it checks warehouse access first, then
 * inserts or updates one PD_GoodsStock_Bound row for a GoodsID and WhsID pair.
 */
using System;
using System.Web.UI;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using D9.BLL;
using D9.BLL.SysSet;
using D9.BLL.Login;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using D9.Common;
using D9.Model;
using Galbenia.Web;

namespace D9.Report.Stock
{
    public class StockLimitSettings : ReportParent
    {
        public override void InitializeContext()
        {
            IHashObject obj = new HashObject();
            obj["UserID"] = SessionManager.UserID;
            bool isAllKLimit = IsAllKLimit();
            obj["AllKLimit"] = isAllKLimit;
            if (isAllKLimit)
            {
                obj["WhsID"] = 99999;
                obj["WhsName"] = "全部仓库";
            }
            // UserCode matching defaults to 1 here, while DataSource falls back to 0 when the key
            // is absent, so this value only applies if the client returns it in the query.
            obj["UserCodeMatch"] = 1;
            obj["FullNameMatch"] = 0;
            obj["ModelMatch"] = 0;
            obj["AbbNameMatch"] = 0;
            obj["BrandMatch"] = 0;
            obj["SpecMatch"] = 0;
            obj["BarCodeMatch"] = 0;
            Context["obj"] = obj;

        }

        private bool IsAllKLimit()
        {
            // Calls dbo.UF_BD_IsAllKtypeLimit as a scalar function for the session user and
            // compares the integer result with 2.
            using (DbHelper task = new DbHelper(SessionManager.ConnectionString))
            {
                task.AddParameter("@UserID", SessionManager.UserID);

                return task.ExecuteIntSQL("SELECT dbo.UF_BD_IsAllKtypeLimit(@UserID) ") == 2;
            }
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re,task) =>
            {
                D9.Interface.Model.IResultData result = StructureMap.ObjectFactory.GetInstance<D9.Interface.Model.IResultData>();
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                // WhsID and GoodsTypeID are read as ints with default 0, unlike the string values
                // the other stock reports send for these parameters.
                task.AddParameter("@WhsID", re.GetValue<int>("WhsID", 0));
                task.AddParameter("@GoodsTypeID", re.GetValue<int>("GoodsTypeID", 0));
                task.AddParameter("@fullName", re.GetValue<string>("FullName", ""));
                task.AddParameter("@fullNameMatch",re.GetValue<int>("FullNameMatch",0));
                task.AddParameter("@userCode",re.GetValue<string>("UserCode",""));
                task.AddParameter("@userCodeMatch", re.GetValue<int>("UserCodeMatch", 0));
                task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch",0));
                task.AddParameter("@AbbName", re.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", re.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                // IsSuccess is set before the procedure runs; if ExecuteProcedure throws, the
                // exception leaves the delegate and no result is returned.
                result.IsSuccess = true;
                result.Data = task.ExecuteProcedure("UP_BD_StockLimitSettings");
                return result;
            });
        }

        public override void InitializeQuery(Task task)
        {

        }

        [WebMethod]
        public bool SaveRowData(IHashObject data)
        {
            using (Task task = new Task(ConnectionString()))
            {

                // SQL AND binds tighter than OR, so access is granted when the function returns 2
                // for the user, or when WhsID is not 99999 and appears in UF_BD_KtypeLimit for
                // that user. For example, a user without the 2 result can never save against
                // warehouse 99999.
                string sql = @"IF dbo.UF_BD_IsAllKtypeLimit(@UserID)=2 OR @WhsID<>99999 AND
	                             EXISTS(SELECT 1 FROM dbo.UF_BD_KtypeLimit(@UserID) WHERE WhsID=@WhsID)
                                SELECT 1 ELSE SELECT 0";
                task.AddParameter("@WhsID", data["WhsID"]);
                task.AddParameter("@UserID", SessionManager.UserID);
                // This check sits outside the try block, so a refused warehouse reaches the caller
                // as an exception rather than as a false return.
                if (task.ExecuteIntSQL(sql) == 0) throw new Exception("操作员没有该仓库的权限！");

                try
                {
                    // Upsert keyed on GoodsID and WhsID: an existing row has both bounds
                    // overwritten, and otherwise a new row is inserted.
                    string sql2 = @"IF EXISTS(SELECT 1 FROM dbo.PD_GoodsStock_Bound WHERE GoodsID= @GoodsID AND WhsID=@WhsID)
	                            UPDATE PD_GoodsStock_Bound SET UpperBound=@UpperBound,LowerBound=@LowerBound WHERE GoodsID= @GoodsID AND WhsID=@WhsID 
                                ELSE	INSERT INTO dbo.PD_GoodsStock_Bound( GoodsID ,WhsID ,UpperBound ,LowerBound) VALUES  (@GoodsID,@WhsID,@UpperBound,@LowerBound)";
                    task.AddParameter("@WhsID", data["WhsID"]);
                    task.AddParameter("@GoodsID", data["GoodsID"]);
                    // A missing UpperBound or LowerBound is stored as 0.
                    task.AddParameter("@UpperBound", data.GetValue<decimal>("UpperBound", 0));
                    task.AddParameter("@LowerBound", data.GetValue<decimal>("LowerBound", 0));
                    task.ExecuteNonQuerySQL(sql2);
                    return true;
                }
                catch
                {
                    // Any failure during the upsert is reported only as false, and the exception
                    // detail is discarded.
                    return false;
                }
            }
        }
        protected override int GetMenuId()
        {
            return 2016;
        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }

    }

}
