/*
 * Backs the add and edit dialog for a price's display name. Initialize picks the mode from the
 * types parameter, defaulting to add. It fills the form source, a list of price choices as
 * "id=name" pairs, and the ismaxCount flag that enables saving. Update checks the posted ID and
 * display name, then writes the name with PriceName.UpdatePriceName inside a DbHelper scope.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Common;
using System.Data.SqlClient;
using D9.Model.BaseInfo;
using D9.BLL;
using D9.BLL.BaseInfo;

using D9.BLL.SysConfig;
using Galbenia.Task;
using D9.Interface.Model;
using StructureMap;

namespace D9.Base
{
    [NeedLogin]
    public class PriceNameEdit : BasePageParent<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            // A missing types parameter counts as add.
            bool isadd = pageParams.GetValue<string>("types", "add") == "add";
            bool ismaxCount = false; //保存按钮是否可用
             var datasource = new HashObject();
            var colitems = new List<string>();
            if (isadd)
            {
                // In add mode the first entry preselects the form, and saving is enabled only when
                // at least one entry exists.
                var hashlist = PriceName.GetSetData();
                if (hashlist.Count > 0)
                {
                    datasource["priceid"] = hashlist[0].GetValue<int>("priceid", 0);
                    datasource["displayname"] = hashlist[0].GetValue<string>("displayname", "");
                    ismaxCount = true;
                    foreach (var p in hashlist)
                    {
                        // For example, price id 3 named P3 gives "3=P3". The entries are joined
                        // with commas further down.
                        colitems.Add(string.Format("{0}={1}", p["priceid"], p["pricename"]));
                    }
                }
            }
            else
            {
                var displayname = pageParams.GetValue<string>("displayname", "");
                var pricename = pageParams.GetValue<string>("pricename", "");
                var priceid = pageParams.GetValue<int>("priceid", 0);
                colitems.Add(string.Format("{0}={1}", priceid, pricename));
                // Edit mode enables saving only with a non-blank price name and a positive ID.
                if (!string.IsNullOrWhiteSpace(pricename) && priceid > 0)
                {
                    ismaxCount = true;
                }
                datasource["priceid"] = priceid;
                datasource["displayname"] = displayname;
            }

            Context["datasource"] = datasource;
            Context["ismaxCount"] = ismaxCount;
            Context["colitems"] = string.Join(",", colitems.ToArray());
            Context["types"] = isadd ? "新增" : "编辑";
            Context["isadd"] = isadd;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Update(IHashObject _params)
        {
            // Starts as a failure so that each early return carries IsSuccess false with its
            // message.
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            result.IsSuccess = false;
            int priceid = _params.GetValue<int>("priceid", 0);
            string displayname = _params.GetValue<string>("displayname", "");
            // A missing priceid also fails here, because it defaults to 0.
            if (priceid <= 0)
            {
                result.CustomData = "价格ID有异常";
                return result;
            }
            if (string.IsNullOrWhiteSpace(displayname))
            {
                result.CustomData = "价格中“显示名称”不允许为空";
                return result;
            }
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                PriceName.UpdatePriceName(priceid, displayname, db);
            }
            // Success is set once UpdatePriceName returns without throwing. It returns no result
            // to check.
            result.IsSuccess = true;
            return result;
        }
    }
}
