/*
 * Downloads goods suites from a remote API in pages of 100 and gathers every page into a single
 * list before handing that list to PtypeSuiteBLL.InsertGoodsSuite in one call. A response without
 * success makes Download throw, so nothing is inserted for that run.
 */
using System;
using System.Collections;
using Galbenia.Web.Script;
using D9.BLL.OSMgt;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;


namespace D9.OSMgt
{
    [NeedLogin]
    public class DownloadSuite
    {
        private PtypeSuiteBLL m_BLL = new PtypeSuiteBLL();

        private const int pageSize = 100;

        /// <summary>
        /// 下载商品套件
        /// </summary>
        public void DownloadPtypeSuite()
        {
            ArrayList dataList = new ArrayList();
            Download(1, dataList);
            // The insert runs only after every page has been fetched without an exception.
            m_BLL.InsertGoodsSuite(dataList);
        }


        /// <summary>
        /// Fetches one page and recurses for the next one while the reported total exceeds the rows
        /// covered so far. With totalresults 250, pages 1, 2 and 3 are fetched, and the check stops
        /// because 3 * 100 = 300 is not greater than 250.
        /// </summary>
        private void Download(int PageNo, ArrayList Data)
        {
            PtypeSuiteGetEntity PtypePriceGetEntity = new PtypeSuiteGetEntity();
            PtypePriceGetEntity.PageSize = pageSize;
            PtypePriceGetEntity.PageNo = PageNo;
            PtypePriceGetEntity.UseHasNext = false;

            PtypeSuiteGet ptypeSuiteGet = new PtypeSuiteGet();
            ApiResult apiResult = ptypeSuiteGet.CallApi(PtypePriceGetEntity);
            if (apiResult.P_Code == ProcessCode.Success)
            {
                IHashObject responseParams = apiResult.ResultData;
                // A response with no "suites" key ends paging without an error.
                if (responseParams.ContainsKey("suites"))
                {
                    int totalResults = responseParams.GetValue<int>("totalresults");
                    ArrayList suites = new ArrayList();
                    suites = responseParams.GetValue<ArrayList>("suites");
                    if (suites != null && suites.Count > 0)
                    {
                        Data.AddRange(suites);
                    }
                    //页数太大，防止死循环。
                    if (totalResults > PageNo * pageSize)
                    {
                        Download(PageNo + 1, Data);
                    }

                }
            }
            else
            {
                // Throwing here aborts the whole recursive download, so the caller never reaches
                // the insert.
                throw new Exception(apiResult.ErrorMsg);
            }
        }
    }
}
