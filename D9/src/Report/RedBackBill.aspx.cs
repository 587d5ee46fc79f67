/*
 * Report page marked NeedLogin that shares its page parameters with the view and passes each bill
 * red-reversal request on to PostBillRedBack.
 */
using System.Collections;
using System.Collections.Generic;
using D9.BLL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using StructureMap;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.Bill;
using D9.Common;

namespace D9.Report
{
    [NeedLogin]
    public class RedBackBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // Exposes pageParams under the key "obj" once base initialization has run.
            Context["obj"] = pageParams;
        }

        #region 单据红字反冲

        /// <summary>
        /// 单据红字反冲
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData RedBack(IHashObject data)
        {
            // A new PostBillRedBack is built for each call, and the page passes the data and the
            // result through unchanged.
            return new PostBillRedBack().RedBack(data);
        }
        #endregion

    }
}
