/*
 * Shows a paged list of freight-fee bills and copies them from the remote fee API into local
 * bills. Initialize seeds the filter defaults and binds the grid, whose source runs the
 * UP_OS_QueryFreightList procedure for each page request. DownloadFreight pulls every page from
 * the API into one ArrayList through the recursive Download, then hands the whole set to
 * FreightListBLL in one insert call. SaveFreight, GetJurLimit and the two Exact lookups pass
 * straight through to business-layer or permission calls.
 */
using System;
using System.Collections;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Login;
using D9.BLL.OSMgt;
using D9.Interface.Model;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
using StructureMap;

namespace D9.OSMgt
{
    [NeedLogin]
    public class FreightList : OSMgtParent
    {
        /// <summary>
        /// Receives both the bulk insert after a download and the saves sent from the grid.
        /// </summary>
        private FreightListBLL m_FreightListBLL = new FreightListBLL();

        private BillParentBLL bll = new BillParentBLL();

        public override void Initialize()
        {
            base.Initialize();
            IHashObject reportFilterData = new ReportUtils().ReportFilterDataBind();
            // These filter defaults go to the client as "info". When the grid query gets no value
            // it falls back on its own defaults, which for BillCodeMatch is 0, not 1.
            reportFilterData["BillCodeMatch"] = 1;
            reportFilterData["CreateStt"] = 0;
            reportFilterData["HasError"] = 0;
            base.Context["info"] = reportFilterData;
            base.Context["gridData"] = this.DataSource(SessionManager.ConnectionString);
            base.Context["BillView"] = OperatorLimit.GetLimit(1610310);
        }

        public IPagerDataSource DataSource(string conString)
        {
            // Runs once for each page request. queryParam carries the client's filter, and the
            // procedure's table is wrapped in an IResultData.
            return new GridSpPagerSource(this.pageParams, (IHashObject queryParam, DbHelper task) =>
                {
                    IResultData re = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));
                    task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                    // With no start date the range begins on the first day of the current month.
                    // For example, a request on any day of March uses March 1.
                    task.AddParameter("@BillStartDate", queryParam.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
                    task.AddParameter("@BillEndDate", Utils.GetEndDate(queryParam.GetValue("BillEndDate", DateTime.Now)));
                    task.AddParameter("@BTypeID", queryParam.GetValue("BTypeID", string.Empty));
                    task.AddParameter("@ElyID", queryParam.GetValue("ElyID", string.Empty));
                    task.AddParameter("@BillCodeMatch", queryParam.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@BillCode", queryParam.GetValue<string>("BillCode", string.Empty));
                    task.AddParameter("@CreateStt", queryParam.GetValue<int>("CreateStt", 0));
                    task.AddParameter("@HasError", queryParam.GetValue<int>("HasError", 0));
                    task.AddParameter("@IsPager", true);
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable data = task.ExecuteProcedure("UP_OS_QueryFreightList");
                    // The extra columns are added only when rows came back, so an empty result
                    // reaches the grid without Ckb or CreateStt.
                    if ((data != null) && (data.Rows.Count > 0))
                    {
                        // Ckb holds the unticked state of each row's check box. CreateStt turns
                        // the numeric IsCreate flag into display text, where 1 means generated and
                        // any other value means not generated.
                        data.Columns.Add(new DataColumn("Ckb", typeof(bool)));
                        data.Columns.Add(new DataColumn("CreateStt", typeof(string)));
                        foreach (DataRow info in data.Rows)
                        {
                            info["Ckb"] = false;
                            info["CreateStt"] = Convert.ToInt32(info["IsCreate"]) == 1 ? "已生成" : "未生成";
                        }
                    }
                    re.Data = data;
                    return re;
                });
        }

        [WebMethod]
        public IResultData DownloadFreight(IHashObject queryParam)
        {
            ArrayList data = new ArrayList();
            // Starts at page 1. Download then fills data with every remaining page before the
            // insert runs.
            this.Download(1, data, queryParam);
            return this.m_FreightListBLL.InsertFreightBill(data);
        }

        /// <summary>
        /// Fetches one page of 50 fee records and recurses until the reported total is covered. For
        /// example, with totalresults 120, pages 1 and 2 continue because 50 and 100 are below 120,
        /// and page 3 stops because 150 is not. A reply without "freightfees" ends the loop
        /// quietly. A failed call throws with the API's message, so nothing is inserted.
        /// </summary>
        private void Download(int PageNo, ArrayList Data, IHashObject queryParam)
        {
            FeeBillGetEntity param = new FeeBillGetEntity();
            // The dates are read with no default, so the client must send both BillStartDate and
            // BillEndDate.
            param.Startdate = queryParam.GetValue<DateTime>("BillStartDate");
            param.Enddate = queryParam.GetValue<DateTime>("BillEndDate");
            param.PageSize = 50;
            param.PageNo = PageNo;
            param.UseHasNext = false;
            param.Fields = "number,vchcode,eOuterid,inputOuterid,freightOuterid,freightfeeTotal,gathertotal,freightfeesettledate,summary";
            ApiResult result = new FeeBillGet().CallApi(param);
            if (result.P_Code == ProcessCode.Success)
            {
                IHashObject RowsData = result.ResultData;
                if (RowsData.ContainsKey("freightfees"))
                {
                    int TotalCount = RowsData.GetValue<int>("totalresults");
                    ArrayList dataList = new ArrayList();
                    dataList = RowsData.GetValue<ArrayList>("freightfees");
                    if (dataList != null && dataList.Count > 0)
                    {
                        Data.AddRange(dataList);
                    }
                    if (TotalCount > PageNo * 50)
                    {
                        this.Download(PageNo + 1, Data, queryParam);
                    }
                }
            }
            else
            {
                throw new Exception(result.ErrorMsg);
            }
        }

        [WebMethod]
        public IResultData SaveFreight(IList data)
        {
            return this.m_FreightListBLL.SaveFreight(data);
        }

        [WebMethod]
        public bool GetJurLimit(int JurID)
        {
            bool IsLimit = false;
            // A user ID of 1 skips the permission lookup.
            if (SessionManager.GetLoginUser().UserId == 1) // 系统最高权限者
            {
                IsLimit = true;
            }
            else
            {
                IsLimit = OperatorLimit.GetLimit(JurID);
            }
            return IsLimit;
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactEtype(IHashObject pageParam)
        {
            return this.bll.ExactEtype(pageParam);
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            return this.bll.ExactBtype(pageParam);
        }
    }
}
