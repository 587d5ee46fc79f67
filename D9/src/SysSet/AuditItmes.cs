/*
 * Builds the checkbox state for the audit items of one bill type, taken from
 * pageParams["BillTypeID"]. Initialize checks every AuditItem enum value against its field caption
 * and sets a cb_N flag for each. It lists the enabled values, except 检验单位, in "items".
 * GetReasonData then turns the saved ReasonData entries into cb_ and value_ keys for the page.
 */
using Galbenia;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;

using System.Web.Script.Serialization;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using StructureMap;
using D9.BLL.SysSet;
using Galbenia.Task;
using D9.Model;
using D9.Common;
using D9.Base;
using D9.Model.SysSet;
using D9.BLL;

namespace D9.SysSet
{
    public class AuditItmes : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // This page always renders its controls enabled.
            Context["isEnabled"] = true;
            string BillTypeID = pageParams["BillTypeID"].ToString();

            List<int> lstItems = new List<int>();
            Array items = Enum.GetValues(typeof(AuditItem));
            foreach (AuditItem item in items)
            {
                int value = (int)item;
                string fc = EnumDescription.GetFieldCaption(item);
                // An empty caption means the item applies to every bill type; otherwise the
                // caption is a comma-separated list of bill type IDs. For example, caption
                // "101,102" with BillTypeID "102" enables the item, and with "103" it does not.
                if (fc == "" || Array.IndexOf(fc.Split(','), BillTypeID) >= 0)
                {
                    Context["cb_" + value.ToString()] = true;
                    // 检验单位 still gets its checkbox flag but is kept out of the items list.
                    if (item != AuditItem.检验单位) lstItems.Add(value);
                }
                else
                {
                    Context["cb_" + value.ToString()] = false;
                }
            }
            Context["items"] = lstItems;
            Context["obj"] = GetReasonData();
        }

        private IHashObject GetReasonData()
        {
            IHashObject dict = new HashObject();
            // ReasonData must be an object[] of hash objects; each entry marks its item as checked
            // whatever its value.
            foreach (IHashObject item in pageParams["ReasonData"] as object[])
            {
                string ItemsID = item["ItemsID"].ToString();
                dict["cb_" + ItemsID] = true;
                // The literal string "null" means no value was saved, so only the checkbox is set.
                if (item["Value"].ToString() != "null")
                {
                    //特殊处理长度
                    if (ItemsID == "3")
                    {
                        // Item 3 stores two parts joined by a comma, so "5,10" gives value_3_1 =
                        // "5" and value_3_2 = "10". A value with no comma makes values[1] throw.
                        string[] values = item["Value"].ToString().Split(',');
                        dict["value_3_1"] = values[0];
                        dict["value_3_2"] = values[1];
                    }
                    else
                    {
                        dict["value_" + ItemsID] = item["Value"];
                    }  
                }
            }
            return dict;
        }
      
    }
}
