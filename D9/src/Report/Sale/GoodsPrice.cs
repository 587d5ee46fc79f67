/*
 * Prepares a goods price list page. InitializeContext first turns operator permissions into
 * V-prefixed flags in Context, then BindPrice reads those flags to label price columns and build
 * the price-type choice string, so the two calls must stay in that order. DataSource maps grid
 * request values onto the parameters of the UP_BD_GoodsPriceList procedure for each page.
 * SaveRowData hands one edited row to PriceManager inside its own Task.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using D9.Interface.Model;
using StructureMap;
using D9.BLL;
using D9.Model;
using D9.BLL.Login;

namespace D9.Report.Sale
{
    [NeedLogin]
    public class GoodsPrice : ReportParent
    {
        public override void InitializeContext()
        {
            ColumnVisible();
            BindPrice();
            
        }
        /// <summary>
        /// 初始化按钮状态
        /// </summary>
        private void ColumnVisible()
        {
            // Permission ids run from 1131010 up to 1132910 in steps of 100, which is 20 ids.
            // Dropping the three in manager leaves 17, and appending 1130710 gives 18 lookups.
            int _id = 1131010;
            string manager = "1131710,1131810,1131910";
            string preList = "1131510,1131610,1131710,1131810,1131910,1130710";
            System.Collections.Generic.List<int> _lst = new System.Collections.Generic.List<int>();
            while (_id < 1133010)
            {
                // This is a substring test on a comma list of 7-digit ids. Every id here also has
                // 7 digits, so only an exact entry can match.
                if (!manager.Contains(_id.ToString()))
                {
                    _lst.Add(_id);
                }
                _id += 100;
            }
            _lst.Add(1130710);
         
            // One batched lookup covers all ids, and the result is indexed below by each id as a
            // string.
            var permission = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, _lst.ToArray());
            System.Text.StringBuilder _sb = new System.Text.StringBuilder();
            foreach (int _key in _lst)
            {
                string key = _key.ToString();
                // User 1 passes every check regardless of stored permissions.
                bool bResult = (SessionManager.UserID == 1 || Convert.ToBoolean(permission[key]));
                Context[string.Format("V{0}", key)] = bResult;
                // Keys in preList still get their V flag but are left out of PreLimitStr. Of the
                // 18 keys, 1131510, 1131610 and 1130710 are skipped, so the string holds 15 flags.
                if (preList.Contains(key)) continue;
                // Builds a comma list of 1/0 flags in loop order with no leading comma; allowed,
                // denied, allowed gives "1,0,1".
                _sb.AppendFormat("{0}{1}", _sb.Length > 0 ? "," : string.Empty, bResult ?  1 : 0);
            }
            Context["PreLimitStr"] = _sb.ToString();
            Context["UserID"] = SessionManager.UserID;
        }
        private void BindPrice()
        {
            // Reads the configured price names; each row is looked up by priceid and supplies
            // colname and displayname.
            var arry = PriceName.GetCurrentPrice();
            // The option string holds id=text pairs. It is seeded with the 0 placeholder, so it is
            // never empty and the final Substring is always valid.
            string pirceIndex = "0=请选择价格类型,";
            for (int i = 1; i <= 15; i++)
            {
                object _enum = (PricePreset)i;
                String columnkey = String.Format("V{0}", EnumDescription.GetFieldText(_enum));
                // Reads the flag stored by ColumnVisible; Convert.ToBoolean turns a missing (null)
                // entry into false.
                bool isAllow = Convert.ToBoolean(Context[columnkey]);
                IHashObject _columnPrice = arry.Find("priceid", i);
                if (_columnPrice != null)
                {
                    // The configured display name becomes the column header, stored under the name
                    // the row gives in colname.
                    Context[_columnPrice["colname"].ToString()] = _columnPrice["displayname"].ToString();
                    if (isAllow || SessionManager.UserID == 1)
                    {
                        // Only allowed presets become choices; priceid 3 named A adds "3=A,".
                        pirceIndex += String.Format("{0}={1},", _columnPrice["priceid"].ToString(), _columnPrice["displayname"].ToString());
                    }
                }
                else
                {
                    // Without a configured row, the column falls back to a numbered default label,
                    // so Price4 gets 预设价4.
                    Context[String.Format("Price{0}", i)] = String.Format("预设价{0}", i);
                }
                // Overwrites the permission flag, so a column shows only if it is both allowed and
                // configured; user 1 is not excepted here.
                Context[columnkey] = (isAllow && _columnPrice != null);
            }
            // Cost-average and last-purchase prices use the negative ids -1 and -2, so they cannot
            // collide with presets 1 to 15.
            if (Convert.ToBoolean(Context["V1131610"])) { pirceIndex += "-1=成本均价,"; }
            if (Convert.ToBoolean(Context["V1131510"])) { pirceIndex += "-2=最近进价,"; }

            // Trims the trailing comma left by the last appended pair.
            Context["PriceIndex"] = pirceIndex.Substring(0, pirceIndex.Length - 1);
        }
        public override IPagerDataSource DataSource(string conString)
        {
            // The callback runs once per page request: re carries the grid's query values, and
            // task is the command the parameters are added to.
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@pageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue("PageSize",15));
                int gTypeId = 0;
                // A blank GoodsTypeID means no type filter (0); non-numeric text makes
                // Convert.ToInt32 throw FormatException.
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
                task.AddParameter("@Place", re.GetValue("Place", ""));
                task.AddParameter("@PlaceMatch", re.GetValue("PlaceMatch", 0));
                task.AddParameter("@Name", re.GetValue("Name", ""));
                task.AddParameter("@NameMatch", re.GetValue("NameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", ""));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", ""));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                task.AddParameter("@UnitID", re.GetValue("UnitID", 0));
                task.AddParameter("@PriceIndex", re.GetValue("PriceIndex", 0));
                // -1 is passed when no price bound is given.
                task.AddParameter("@PriceMin", re.GetValue("PriceMin", -1M));
                task.AddParameter("@PriceMax", re.GetValue("PriceMax", -1M));
                task.AddParameter("@showStock", re.GetValue("ShowStock", 0));

                task.AddParameter("@showStopped", re.GetValue("showStopped", false));
                result.IsSuccess = true;
                result.Data = task.ExecuteProcedure("UP_BD_GoodsPriceList");
                return result;
            });
        }

        public override void InitializeQuery(Task task)
        {
        }

        [WebMethod]
        public IResultData SaveRowData(IHashObject data)
        {
            // The Task is disposed when the using block ends, after UpdateRowData has returned its
            // result.
            using (var task = new Task(ConnectionString()))
            {
                var m = new D9.DAL.Report.Sale.PriceManager(task);
                return m.UpdateRowData(data);
            }
        }

        protected override int GetMenuId()
        {
            return 1031;
        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }
        protected override void BindLimit()
        {
            base.BindLimit();
        }
    }
}
