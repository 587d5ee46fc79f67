/*
 * Backs a price tracking page. ColumnVisible stores one permission flag, and DataSource feeds the
 * grid filters plus the current operator id to UP_PD_PriceTrailList. SaveRowData and DelRowData
 * send single-row edits and deletions to PriceTrailDAL, each inside its own Task that is disposed
 * when the call ends. DelRowData turns any exception into a failed result with a message instead
 * of letting it reach the caller.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using D9.Model;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.BLL;
using StructureMap;

namespace D9.Report.Sale
{
    [NeedLogin]
    public class PriceTrack : ReportParent
    {
        public override void InitializeContext()
        {
            ConfigData.GeteValue<string>(D9.Model.ConfigKey.TerminalFilterByWhs, "", null);
            ColumnVisible();
        }
        /// <summary>
        /// 初始化按钮状态
        /// </summary>
        private void ColumnVisible()
        {
            var permission  = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID,
                                                 new int[] { 1130910
            });
         
            // GetAllowLimit reads id 1130910 from the lookup result, and the answer is stored as
            // V1130910 for the page.
            Context["V1130910"] = GetAllowLimit(permission,1130910);
          
         
        }
        public override IPagerDataSource DataSource(string conString)
        {
            // Runs once per page request; besides the shared goods filters, it adds BTypeID and
            // PriceColumn as strings.
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@pageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue("PageSize",15));
                // BTypeID goes through as text, defaulting to empty.
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", ""));
                int gTypeId = 0;
                // A blank GoodsTypeID becomes 0; non-numeric text makes Convert.ToInt32 throw
                // FormatException.
                if (!string.IsNullOrWhiteSpace(re.GetValue("GoodsTypeID", "")))
                {
                    gTypeId = Convert.ToInt32(re.GetValue("GoodsTypeID", "0"));
                }
                task.AddParameter("@GoodsTypeID", gTypeId);
                task.AddParameter("@fullName", re.GetValue("FullName", ""));
                task.AddParameter("@fullNameMatch", re.GetValue("FullNameMatch", 0));
                task.AddParameter("@userCode", re.GetValue("UserCode", ""));
                task.AddParameter("@userCodeMatch", re.GetValue("UserCodeMatch", 0));
                task.AddParameter("@Spec", re.GetValue("Spec", ""));
                task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                task.AddParameter("@Model", re.GetValue("Model", ""));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@Name", re.GetValue("Name", ""));
                task.AddParameter("@NameMatch", re.GetValue("NameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", ""));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", ""));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                task.AddParameter("@Place", re.GetValue("Place", ""));
                task.AddParameter("@PlaceMatch", re.GetValue("PlaceMatch", 0));
                task.AddParameter("@UnitID", re.GetValue("UnitID", 0));
                task.AddParameter("@PriceColumn", re.GetValue("PriceColumn", ""));
                // -1 marks a missing price bound.
                task.AddParameter("@PriceMin", re.GetValue("PriceMin", -1M));
                task.AddParameter("@PriceMax", re.GetValue("PriceMax", -1M));
                task.AddParameter("@showStopped", re.GetValue("showStopped", false));
                // The operator id comes from the session, not from the request.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                result.Data = task.ExecuteProcedure("UP_PD_PriceTrailList");
                return result;
            });
        }

        public override void InitializeQuery(Task task)
        {
        }

        [WebMethod]
        public IResultData SaveRowData(IHashObject data)
        {
            using (var task = new Task(ConnectionString()))
            {
                // The update goes through PriceTrailDAL, whose returned result object is passed
                // straight back to the page.
                var m = new PriceTrailDAL(task);
                return m.UpdateRowData(data);
            }
        }

        [WebMethod]
        public IResultData DelRowData(IHashObject date)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            try
            {
                using (var task = new Task(ConnectionString()))
                {
                    // A missing TID defaults to 0, and that value is still passed to
                    // DeleteRowData.
                    int tID = date.GetValue("TID", 0);
                    var m = new PriceTrailDAL(task);
                    m.DeleteRowData(tID);
                    result.IsSuccess = true;
                    // This is set only after DeleteRowData returns without throwing.
                    result.CustomData = "删除成功";
                }
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                // The exception message is appended to the failure text returned to the caller.
                result.CustomData = String.Format("删除失败，异常来自:{0}", ex.Message);
            }
            return result;
        }

        protected override int GetMenuId()
        {
            return 1032;
        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }
    }
}
