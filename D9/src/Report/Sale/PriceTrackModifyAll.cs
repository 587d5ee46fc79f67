/*
 * Prepares a bulk price change form. ColumnVisible stores per-id permission flags in Context, and
 * BindPriceName reads them to build the current-price, new-price and decimal-scale option strings,
 * so it must run second. UpdateAll checks the chosen operator, adds its text form to the
 * parameters, and lets PriceTrailDAL apply the change and fill the result.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using StructureMap;
using D9.Model;
using D9.BLL.Login;
using D9.BLL;

namespace D9.Report.Sale
{
    [NeedLogin]
    public class PriceTrackModifyAll : ReportParent
    {
        public override void InitializeContext()
        {
            ColumnVisible();
            BindPriceName();//价格名称
        }
        /// <summary>
        /// 初始化按钮状态
        /// </summary>
        private void ColumnVisible()
        {
            // Uses the same id range as the price list page: 20 ids from 1131010 to 1132910 in
            // steps of 100, minus the three in manager. Each id is checked with its own GetLimit
            // call, and user 1 passes all of them.
            int _id = 1131010;
            string manager = "1131710,1131810,1131910";
            while (_id < 1133010)
            {
                if (!manager.Contains(_id.ToString()))
                {
                    string key = string.Format("V{0}", _id);
                    bool bResult = (SessionManager.UserID == 1 || OperatorLimit.GetLimit(_id));
                    Context[key] = bResult;
                }
                _id += 100;
            }
        }
        private void BindPriceName()
        {
            var arry = PriceName.GetCurrentPrice();
            string priceIndex = "PchPrice=最近采购价,SellPrice=最近销售价,";
            int step = 1;
            foreach (IHashObject _item in arry)
            {
                var no = _item.GetValue("priceid", 0);
                // Rows with priceid 0, or with no priceid, have no preset and are skipped.
                if (no == 0)
                    continue;
                // Enum.Parse accepts a numeric string even when no named member has that value.
                object _enum = Enum.Parse(typeof(PricePreset), no.ToString());
                String columnkey = String.Format("V{0}", EnumDescription.GetFieldText(_enum));
                bool isAllow = Convert.ToBoolean(Context[columnkey]);
                if (isAllow)
                {
                    // Current prices are keyed by column name; colname Price2 with display name A
                    // adds "Price2=现A,".
                    priceIndex = priceIndex + String.Format("{0}=现{1},",_item["colname"],_item["displayname"]);
                }
                step++;
            }
            //成本均价[1131610]
            bool row = SessionManager.UserID == 1 || OperatorLimit.GetLimit(1131610);
            // V1131610 and V1131510 were both set by ColumnVisible, since neither is in manager.
            if (Convert.ToBoolean(Context["V1131610"])) { priceIndex += "AvgPrice=成本均价,"; }
            if (Convert.ToBoolean(Context["V1131510"])) { priceIndex += "RecentPrice=最近进价,"; }
            // The closing pair leaves no trailing comma to trim.
            priceIndex += " 0=0";
            Context["currPrice"] = priceIndex;
            Context["newPrice"] = " PchPrice=最近采购价,SellPrice=最近销售价,SellDis=最近销售折扣,PchDis=最近采购折扣,";
            string proportion = "";
            // Builds one choice for each decimal place count from 0 to DecimalScale; DecimalScale
            // 2 gives "0=0,1=1,2=2", with no separator after the last item.
            for (int i = 0; i < Settings.DecimalScale + 1; i++)
            {
                proportion += String.Format("{0}={1}", i, i);
                if (i + 1 < Settings.DecimalScale + 1) { proportion += ","; }
            }
            Context["scaleItems"] = proportion;
        }
        [WebMethod]
        public IResultData UpdateAll(IHashObject _params)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // A missing Opera defaults to -1 and is rejected before any database work.
            int operate = _params.GetValue("Opera", -1);
            if (operate < 0)
            { result.IsSuccess = false; result.CustomData = "当前操作符异常！"; return result; }
            // The DAL receives the operator's text form under OperaString alongside the original
            // number.
            _params["OperaString"] = EnumDescription.GetFieldText((Operators)operate);
            using (var task = new Task(ConnectionString()))
            {
                var m = new PriceTrailDAL(task);
                m.UpdateAll(_params, ref result);
            }
            return result;
        }
        public override IPagerDataSource DataSource(string conString)
        {
            return null;
        }

        public override void InitializeQuery(Task task)
        {


        }

        protected override int GetMenuId()
        {
            return 0;
        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }
    }
}
