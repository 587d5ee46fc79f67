/*
 * Runs the other-outbound bill page. Loading turns the stored procedure's tables into a header
 * tagged with this bill type, a Details list and, under serial-number management, a serial list
 * and count for each line. Permission binding hides cost unless the user has edit rights or the
 * cost permission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Bill.Stock;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Common;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using D9.SQLMapper;
using StructureMap;

namespace D9.Bill.Stock
{
  [Galbenia.Web.Script.NeedLogin]   [Pluggable("OtherOutBill")] 
  public partial class OtherOutBill : BillPageParent<OtherOutBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override BillType GetBillType()
        {
            return BillType.OtherOutBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryOtherOutBilllData";
            billParams.OwnerLoadBilled += data =>
            {
                // With no result tables the page gets an empty bill object rather than null.
                if (data.dtArry == null)
                {
                    data.BillData = new HashObject();
                    return;
                }
                // Table 0 is the header, table 1 the details and table 2 the serials. BillType
                // overwrites any header column of that name.
                IHashObject formData = data.dtArry[0].DataTableFirstRowToObject();
                IHashObject billData = formData == null ? new HashObject() : formData;
                billData["BillType"] = (int)(this.GetBillType());
                billData["Details"] = data.dtArry[1].DataTableToObjectList();
                data.BillData = billData;
                if (ConfigData.GeteValue(ConfigKey.SNManager, false))
                {
                    IHashObjectList snList = data.dtArry[2].DataTableToObjectList();
                    foreach (IHashObject row in (IHashObjectList)billData["Details"])
                    {
                        IHashObjectList newSnList=new HashObjectList();
                        foreach (IHashObject d in snList)
                        {
                            // A detail whose DID matches no serial's BillDID gets SNQty 0 and an
                            // empty Serials list.
                            if(Convert.ToInt32(row["DID"])==Convert.ToInt32(d["BillDID"]))
                            {
                                IHashObject newRow = new HashObject();
                                newRow["Serial"] = d["Serial"];
                                newRow["Remark"] = d["Remark"];
                                newSnList.Add(newRow);
                            }
                        }
                        row["SNQty"] = newSnList.Count;
                        row["Serials"] = newSnList; 
                    }

                }
            };
        }

        protected override void BindLimit()
        {
            // Must run first, because Limits and ShowCost come from the Context it fills.
            base.BindLimit();
            var limits = (IDictionary<string, object>)Context["Limits"];
            var examine = Convert.ToBoolean(limits["CostLimit"]);
            var edit = Convert.ToBoolean(limits["Edit"]);
            // Example: ShowCost true with CostLimit false and Edit false turns cost off. If either
            // permission is true, ShowCost is left as it was.
            if ((Convert.ToBoolean(Context["ShowCost"])) && !examine && !edit)
                Context["ShowCost"] = false;
        }

        protected override int GetMenuId()
        {
            return (int)MenuId.OtherOutBill;
        }
    }
}
