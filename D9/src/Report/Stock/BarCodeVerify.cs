/*
 * Serves a barcode verification page: a bill list, each bill's detail lines, and saving verified
 * quantities per detail line. InitializeContext seeds the form with today's dates and the
 * logged-in user as verifier. The paged list comes from UP_PD_BarCodeVerifyListQuery, scoped to
 * the session user, and ChildDataSource loads one bill's lines. SaveVerifyData writes VerifyQty
 * into the bill type's detail table and stamps the main table with the verifier and date inside
 * one transaction.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;
using Dapper;
using OneV.HttpSDK;
using D9.Model;
using System.Text;
using D9.BLL;
using Galbenia.Web;
using StructureMap;
using D9.Interface.Model;
using D9.Common;
namespace D9.Report.Stock
{
    ///<summary>
    ///条码核减
    ///</summary>
    public class BarCodeVerify : ReportParent
    {
        public override void InitializeContext()
        {
            // Half of the client width less 50: if GetClientWidth yields 700, this is 325 (integer
            // division).
            Context["ClientWidth"] = (Context.GetClientWidth(700) - 50) / 2;
            Context["Today"] = DateTime.Today;
            IHashObject obj = new HashObject();
            obj["VerifyElyName"] = SessionManager.UserName;
            obj["VerifyElyID"] = SessionManager.UserID;
            obj["BillStartDate"] = System.DateTime.Today;
            obj["BillEndDate"] = System.DateTime.Today;
            obj["VerifyDate"] = System.DateTime.Today;
            // The form starts with bill type 101 and verify status 0; the list query falls back to
            // 0 for both when the request omits them.
            obj["BillTypeID"] = 101;
            obj["VerifyStatus"] = 0;
            Context["obj"] = obj;
        }

        public override IHashObject GetSysPlan()
        {
            // No default plan is saved, so an empty object is returned.
            return new HashObject();
        }

        public override IPagerDataSource DataSource(string conString)
        {

            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                // Dates default to today, formatted yyyy-MM-dd, when the request omits them.
                task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", System.DateTime.Today.ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", re.GetValue("BillEndDate", System.DateTime.Today.ToString("yyyy-MM-dd")));
                task.AddParameter("@BillCode", re.GetValue("BillCode",""));
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", 0));
                task.AddParameter("@BillTypeID", re.GetValue("BillTypeID", 0));
                task.AddParameter("@WhsID", re.GetValue("WhsID", 0));
                task.AddParameter("@InWhsID", re.GetValue("InWhsID", 0));
                task.AddParameter("@OutWhsID", re.GetValue("OutWhsID", 0));
                task.AddParameter("@VerifyStatus", re.GetValue("VerifyStatus", 0));
                // The operator always comes from the session, never from the request.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                result.Data = task.ExecuteProcedure("UP_PD_BarCodeVerifyListQuery");
                return result;
            });
        }

        [WebMethod]
        public IHashObjectList ChildDataSource(IHashObject param)
        {
            // A BillNo of "0" returns an empty list without opening a connection; otherwise the
            // whole param object is passed as procedure parameters.
            if (param["BillNo"].ToString() == "0")
            {
                return new HashObjectList();
            }

            using (var task = new DbHelper(SessionManager.ConnectionString))
            {
                return task.ProcedureSelect("UP_PD_BarCodeVerifyDetailQuery", param);
            }
        }

        [WebMethod]
        public void SaveVerifyData(int BillTypeID, int VerifyElyID, int BillNo, object[] data)
        {
            //拼接的参数字符串：(1,10),(2,10)
            StringBuilder sbParameterStr = new StringBuilder();
            string tmpStr = "";
            foreach (HashObject o in data)
            {
                // Invariant culture keeps '.' as the decimal separator, so DID 7 with VerifyQty
                // 2.5 becomes "(7,2.5),". Each element must be a HashObject or the foreach cast
                // throws.
                tmpStr = string.Format(CultureInfo.InvariantCulture, "({0},{1}),", Convert.ToInt64(o["DID"], CultureInfo.InvariantCulture), Convert.ToDecimal(o["VerifyQty"], CultureInfo.InvariantCulture));
                sbParameterStr.Append(tmpStr);
            }

            using (DbHelper task = new DbHelper(SessionManager.ConnectionString))
            {
                task.BeginTransaction();

                task.AddParameter("@BillType", BillTypeID);
                // The bill type's row names the tables to update: column 0 is the main table and
                // column 1 is the detail table.
                DataRow dr = task.ExecuteFirstRowSQL("SELECT TOP 1 BillTable,BillDetail FROM PD_BillType WHERE BillTypeID=@Billtype");
                string tableDetail = dr[1].ToString();
                string tableMain = dr[0].ToString();

                // The rows go into a table variable, then MERGE copies VerifyQty onto detail rows
                // with a matching DID; DIDs not found in the detail table are ignored. The UPDATE
                // then stamps the main bill row.
                string sql = @" DECLARE @VerifyData TABLE(DID BIGINT,VerifyQty DECIMAL(20,8))
                            INSERT INTO @VerifyData ( DID, VerifyQty)SELECT DID, VerifyQty FROM(VALUES {0} )T(DID, VerifyQty)
                            MERGE {1} AS Target USING(SELECT DID,VerifyQty  FROM @VerifyData ) AS source
                            ON Target.DID=source.DID WHEN MATCHED THEN UPDATE SET Target.VerifyQty=SOURCE.VerifyQty;
                            Update {2} SET VerifyDate=@VerifyDate,VerifyElyID=@VerifyElyID WHERE BillNo=@BillNo ";
                task.AddParameter("@VerifyElyID", VerifyElyID);
                task.AddParameter("@BillNo", BillNo);
                //如果是手动输入点击保存就是为了让其当天保存即可，无需用户输入保存日期
                task.AddParameter("@VerifyDate", System.DateTime.Today.ToString("yyyy-MM-dd"));
                try
                {
                    // The trailing comma is trimmed so the VALUES list is valid. With an empty
                    // data array the VALUES list is empty, so the batch fails and is rolled back.
                    task.ExecuteNonQuerySQL(string.Format(sql, sbParameterStr.ToString().TrimEnd(','),tableDetail,tableMain));
                    task.CommitTransaction();
                }
                catch (Exception e)
                {
                    // Rolls back before rethrowing, so none of the merged quantities stay
                    // committed.
                    task.RollbackTransaction();
                    throw e;
                }
            }
        }

        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
          return 1503;   
        }
    }
}
