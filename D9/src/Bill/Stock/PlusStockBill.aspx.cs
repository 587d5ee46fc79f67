/*
 * Runs the PlusStockBill page. It shares the MinusStockBill model and stored procedure, and
 * differs by its bill type and the GainBill menu id. The loaded tables become a header object
 * tagged with this bill type and a Details list. Under serial-number management, each detail line
 * also gets a serial list and a count.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using D9.SQLMapper;
using StructureMap;

namespace D9.Bill.Stock
{
    [Pluggable("PlusStockBill")] 
    public partial class PlusStockBill : BillPageParent<MinusStockBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        public override BillType GetBillType()
        {
            return BillType.PlusStockBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryLossSpillBillData";
            billParams.OwnerLoadBilled += data =>
            {
                // With no result tables the page gets an empty bill object.
                if (data.dtArry == null)
                {
                    data.BillData = new HashObject();
                    return;
                }
                IHashObject formData = data.dtArry[0].DataTableFirstRowToObject();
                IHashObject billData = formData == null ? new HashObject() : formData;
                // Overwrites any BillType column from the header with this page's type. The shared
                // procedure and model alone do not mark the bill as this kind.
                billData["BillType"] = (int)(this.GetBillType());
                billData["Details"] = data.dtArry[1].DataTableToObjectList();
                data.BillData = billData;
                if (ConfigData.GeteValue(ConfigKey.SNManager, false))
                {
                    // Table 2 holds the serial rows and is read only when serial-number management
                    // is on.
                    IHashObjectList snList = data.dtArry[2].DataTableToObjectList();
                    foreach (IHashObject row in (IHashObjectList)billData["Details"])
                    {
                        IHashObjectList newSnList=new HashObjectList();
                        foreach (IHashObject d in snList)
                        {
                            // Each detail scans the whole serial list. For DID 2 and BillDIDs 2, 9
                            // and 2, SNQty becomes 2.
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

        protected override int GetMenuId()
        {
            // The menu id used here is GainBill.
            return (int)MenuId.GainBill;
        }
    }
}
