/*
 * Builds a goods price settings page. Initialize puts the form from InitForm and the PriceDit
 * setting into Context, and SaveGoodsPrice passes posted changes to PriceManager. InitForm loads
 * the price rows, and for every user except id 1 it keeps a row only when the operator holds the
 * limit tied to that row's price type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using System.Web.UI;

namespace D9.Report.Sale
{
    /// <summary>
    /// 客户品牌特价设置
    /// </summary>
    [NeedLogin]
    public class GoodsPriceSet : Page<HashObject>
    {
        public override void Initialize()
        {
            Context["dataSource"] = InitForm();
            Context["PriceDit"] = D9.Common.D9DitSettingsSession.GetDitSessionValue().PriceDit;
        }

        //初始化表单数据
        public IHashObject InitForm()
        {
            IHashObject form = new HashObject();
            pageParams.CopyTo(form);  //复制变量至表单

            using (Galbenia.Task.Task task = new Galbenia.Task.Task(BLL.SessionManager.ConnectionString))
            {
                var list = new DAL.Report.Sale.PriceManager(task).QueryGoodsPrice(pageParams);

                // User id 1 sees every row; all other users get the filtered list.
                if(BLL.SessionManager.UserID!=1)
                {
                    int LimitKey = 1131010;
                    string contains = "1131710,1131810,1131910";

                    List<int> keys = new List<int>();
                    // Walks keys from 1131010 to 1132910 in steps of 100, which is twenty values.
                    // The three listed in contains are left out, so seventeen keys are checked in
                    // one call.
                    while (LimitKey < 1133010)
                    {
                        if (!contains.Contains(LimitKey.ToString()))
                            keys.Add(LimitKey);
                        LimitKey += 100;
                    }
                    var checker = BLL.Login.OperatorLimit.GetLimit(BLL.Login.OperatorLimit.LimitKey.jurID, keys.ToArray());
                    var cals = new HashObjectList();
                    foreach (var obj in list)
                    {
                        bool visable = true;
                        Model.PricePreset v;//根据不属于品牌特价
                        // A PriceID that does not parse as a PricePreset keeps its row visible.
                        // One that parses needs a true checker entry named by its description
                        // text.
                        if (Enum.TryParse<Model.PricePreset>(obj["PriceID"].ToString(), out v))
                        {
                            string field = Model.EnumDescription.GetFieldText(v);
                            visable = checker.ContainsKey(field) && Convert.ToBoolean(checker[field]);
                        }
                        if (visable)
                            cals.Add(obj);
                    }
                    list = cals;
                }

                form["gridData"] = list;

                // Saving is enabled only when at least one row remains after filtering.
                Context["saveEnable"] = list != null && list.Count > 0;
            }

            return form;
        }

        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="param">参数</param>
        /// <returns>数据返回</returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Interface.Model.IResultData SaveGoodsPrice(IHashObject param)
        {
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(BLL.SessionManager.ConnectionString))
            {
                // The task is disposed as soon as the save returns.
                return new DAL.Report.Sale.PriceManager(task).SaveGoodsPrice(param);
            }
        }
    }

}
