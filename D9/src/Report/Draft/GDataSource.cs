/*
 * Pages business draft bills for the logged-in user. It is a serializable DbPagerDataSource bound
 * to the session connection string. DoQuery maps request filters onto UP_OT_QueryDraftBill
 * parameters, and AddSummaryItems appends total1 and total2 to the base summary items.
 */
using System;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Model;
using Galbenia.Task;
using System.Data;
using D9.BLL.Login;
using D9.BLL.Report;
using D9.BLL.Report.Buy;
using D9.BLL.SysSet;
using D9.DAL;

namespace D9.Report.Draft{
	
	/// <summary>
	/// 业务草稿
	/// </summary>
	[System.Serializable]
	public class GDataSource : DbPagerDataSource {
		
		/// <summary>
		/// The connection string is taken from the session when the object is built, not on each
		/// query.
		/// </summary>
		public GDataSource():base(BLL.SessionManager.ConnectionString) {
		}

		public override void AddSummaryItems(SummaryItemCollection items)
		{
			// Base summary items are kept, and the two totals are appended after them.
			base.AddSummaryItems(items);
			items.Add("total1");
			items.Add("total2");
		}

		protected override System.Data.DataTable DoQuery(Galbenia.Web.Script.DbHelper dbHelper) {
			// Paging falls back to page 1 of 15 rows.
			dbHelper.AddParameter("@pageNo", queryParams.GetValue<int>("PageNo", 1));
			dbHelper.AddParameter("@pageSize", queryParams.GetValue<int>("PageSize", 15));
			// Begin date falls back to the first of the current month; on day 17, AddDays(-17 + 1)
			// subtracts 16 days. Both date fallbacks use ToString() with no format, so their text
			// follows the current culture, unlike the yyyy-MM-dd strings of the purchase reports.
			dbHelper.AddParameter("@BeginDate", queryParams.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
			dbHelper.AddParameter("@EndDate", queryParams.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
			dbHelper.AddParameter("@BillTypeID", queryParams.GetValue<string>("BillTypeID", ""));
			dbHelper.AddParameter("@BTypeID", queryParams.GetValue<string>("BTypeID", ""));
			dbHelper.AddParameter("@DeptID", queryParams.GetValue<string>("DeptID", ""));
			
			dbHelper.AddParameter("@ElyID", queryParams.GetValue<string>("ElyID", ""));
			dbHelper.AddParameter("@CreatorID", queryParams.GetValue<string>("CreatorID", ""));
			dbHelper.AddParameter("@WhsID", queryParams.GetValue<string>("WhsID", ""));//仓库ID
			dbHelper.AddParameter("@InWhsID", queryParams.GetValue<string>("InWhsID", ""));//入库仓库ID
			dbHelper.AddParameter("@OutWhsID", queryParams.GetValue<string>("OutWhsID", ""));//出库仓库ID

			dbHelper.AddParameter("@GoodsID", queryParams.GetValue<string>("GoodsID", ""));
			dbHelper.AddParameter("@FinanceID", queryParams.GetValue<string>("FinanceID", ""));

			dbHelper.AddParameter("@BillCode", queryParams.GetValue<string>("BillCode", ""));//单据编号
			// Match flags here fall back to 1, unlike the 0 fallbacks in the purchase reports.
			dbHelper.AddParameter("@BillCodeMatch", queryParams.GetValue<int>("BillCodeMatch", 1));//精准匹配
			dbHelper.AddParameter("@FullName", queryParams.GetValue<string>("FullName", ""));//往来单位
			dbHelper.AddParameter("@FullNameMatch", queryParams.GetValue<int>("FullNameMatch", 1));
			dbHelper.AddParameter("@UserCode", queryParams.GetValue<string>("UserCode", ""));
			dbHelper.AddParameter("@UserCodeMatch", queryParams.GetValue<int>("UserCodeMatch", 1));
			dbHelper.AddParameter("@LogistBillNo", queryParams.GetValue<string>("LogistBillNo", ""));//物流单号
			dbHelper.AddParameter("@LogistBillNoMatch", queryParams.GetValue<int>("LogistBillNoMatch", 1));
			dbHelper.AddParameter("@Summary", queryParams.GetValue<string>("Summary", ""));//摘要
			dbHelper.AddParameter("@SummaryMatch", queryParams.GetValue<int>("SummaryMatch", 1));
			dbHelper.AddParameter("@Description", queryParams.GetValue<string>("Description", ""));//备注
			dbHelper.AddParameter("@DescriptionMatch", queryParams.GetValue<int>("DescriptionMatch", 1));
			dbHelper.AddParameter("@AuditStatus", queryParams.GetValue<string>("AuditStatus", ""));//审核状态
			// Sort column and direction use the lowercase request keys orderType1 and orderSeq1,
			// falling back to 0 and 1.
			dbHelper.AddParameter("@OrderType1", queryParams.GetValue<int>("orderType1", 0));
			dbHelper.AddParameter("@OrderSeq1", queryParams.GetValue<int>("orderSeq1", 1));
			// The user id comes from the logged-in user, not from the request.
			dbHelper.AddParameter("@UserID", SessionManager.GetLoginUser().UserId);
			return dbHelper.ExecuteProcedure("UP_OT_QueryDraftBill");
		}
	}
}
