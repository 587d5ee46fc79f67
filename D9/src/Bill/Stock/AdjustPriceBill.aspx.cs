/*
 * Runs the price-adjustment bill page. It puts cost, batch, property and warehouse-position
 * display flags into Context. It loads a saved bill through a stored procedure and turns the
 * result tables into a header object with a Details list. When serial-number management is on,
 * each detail also gets its own serial list. Saving takes a post-only route for bills flagged as
 * abnormal stock, and GetAbnormalStock supplies that stock for one warehouse.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.Bill.Stock;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using D9.SQLMapper;
using StructureMap;

namespace D9.Bill.Stock
{
  [Galbenia.Web.Script.NeedLogin]  [Pluggable("AdjustPriceBill")] 
  public partial class AdjustPriceBill : BillPageParent<AdjustPriceBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);
            // Defaults to 0. SaveBillPost reads the AbnormalStockFlag on the submitted bill, not
            // this value, and 1 selects the post-only route.
            Context["AbnormalStockFlag"] = 0;
            // True only when the HasBatch setting is something other than 1. A missing setting
            // defaults to 1, so batches stay hidden.
            Context["ShowBatch"] = ConfigData.GeteValue<int>(ConfigKey.HasBatch, 1) != 1;            //当前显示批号规则.
            // Must come after the ShowBatch line, because property and position display are
            // enabled only when batches show. PropertyM and HasWhsPt are read from Context as
            // boxed ints.
            Context["ShowProperty"] = (int)Context["PropertyM"] == 1 && (bool)Context["ShowBatch"];//库存属性是否启用
            Context["ShowWhsPt"] = (int)Context["HasWhsPt"] == 1 && (bool)Context["ShowBatch"]; //是否启用库位
        }

        public override BillType GetBillType()
        {
            return BillType.AdjustPriceBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_AdjustPriceBill";
            billParams.OwnerLoadBilled += data =>
            {
                // With no result tables the page gets an empty bill object rather than null.
                if (data.dtArry == null)
                {
                    data.BillData = new HashObject();
                    return;
                }
                // Table 0 is the header row and table 1 the detail lines. A missing header row
                // still gives a bill object, so Details can be attached.
                IHashObject formData = data.dtArry[0].DataTableFirstRowToObject();
                IHashObject billData = formData == null ? new HashObject() : formData;
                billData["BillType"] = (int)(this.GetBillType());
                billData["Details"] = data.dtArry[1].DataTableToObjectList();
                data.BillData = billData;
                // Table 2, holding the serial rows, is read only under serial-number management.
                if (ConfigData.GeteValue(ConfigKey.SNManager, false))
                {
                    IHashObjectList snList = data.dtArry[2].DataTableToObjectList();
                    foreach (IHashObject row in (IHashObjectList)billData["Details"])
                    {
                        IHashObjectList newSnList = new HashObjectList();
                        foreach (IHashObject d in snList)
                        {
                            // Example: a detail with DID 5 and serials with BillDID 5, 5 and 7
                            // gets SNQty 2 and two Serial/Remark entries.
                            if (Convert.ToInt32(row["DID"]) == Convert.ToInt32(d["BillDID"]))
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
            return (int)MenuId.AdjustPriceBill;
        }

        protected override Interface.Model.IResultData SaveBillPost(AdjustPriceBillModel bill)
        {
            // A flag of 1 posts through the post-only call and skips the base save path. Any other
            // value falls through to the base class.
            if (bill.AbnormalStockFlag == 1)
            {
                return BillPostManager.CreateInstall<AdjustPriceBillModel>(BillType.AdjustPriceBill).PostOnly(bill);
            }
            return base.SaveBillPost(bill);
        }

        protected override Interface.Model.IResultData BillBatchPost(AdjustPriceBillModel bill)//批量保存
        {
            return BillPostManager.CreateInstall<AdjustPriceBillModel>(BillType.AdjustPriceBill).BatchPost(bill);
        }

        [WebMethod]
        public System.Data.DataTable GetAbnormalStock(int whsID)//异常调价单
        {
            System.Data.DataTable table = new AdjustPriceBillBLL().GetAbnormalStock(whsID);
            // A null table is returned as is, without unit conversion.
            if (table == null)
                return null;
            table = ConvfactorData(table);
            return table;
        }
    }
}
