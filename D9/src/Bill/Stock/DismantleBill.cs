/*
 * Page for assembly and disassembly bills, registered under "AssemblyBill". NewBill copies the
 * page parameters into fresh bill data, runs NewBillInitData, and sets isAssemble from
 * AssemblyType. LoadBill names UP_PD_QueryAssemblyBillData and attaches
 * billParams_OwnerLoadBilled. That handler builds the header from table 0, details from table 1
 * and secondary details from table 2. When the enforced serial setting is on, it also builds
 * per-row serial lists from tables 3 and 4.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using D9.Common;
using D9.BLL.SysSet;
using D9.BLL.Bill.Stock;
using D9.Model;
using Galbenia.Task;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using System.Data;
using System.Data.SqlClient;
using Galbenia.Web.Ajax;
using StructureMap;
using D9.Interface.Model;
using D9.BLL;

namespace D9.Bill.Stock
{
    /// <summary>
    /// 拆装单
    /// </summary>
    [Pluggable("AssemblyBill")]
    public class DismantleBill : BillPageParent<DismantleBillModel>
    {
        /// <summary>
        /// Set only in NewBill; Initialize publishes whatever value the field holds when it runs.
        /// </summary>
        private bool isAssemble;  //判断拆装还是组装
        public override void Initialize()
        {
            base.Initialize();

            // Two grids share the client height minus 185; with the default 700 this is (700 -
            // 185) / 2 = 257 using integer division.
            this.Context["GridHeight"] = (this.Context.GetClientHeight(700) - 185) / 2;
            this.Context["IsAssemble"] = isAssemble;
           
        }

        public override BillType GetBillType()
        {
            return BillType.AssemblyBill;
        }

        protected override int GetMenuId()
        {
            return 2030;
        }


        #region 新开单据
        /// <summary>
        /// 新开单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public override D9.Interface.Model.IResultData NewBill()
        {

            IResultData data = ObjectFactory.GetInstance<IResultData>();            

            IHashObject hash = new HashObject();
            // When pageParams is null, the new bill starts from an empty hash.
            if (pageParams != null)
            {
                pageParams.CopyTo(hash);

            }
            NewBillInitData(hash);

            // AssemblyType 1 marks assembly; any other value gives false.
            isAssemble = (hash.GetValue<int>("AssemblyType") == 1 ? true : false);

            data.Data = hash;

            return data;
        }
        #endregion
        protected override void LoadBill(LoadBillParams billParams)
        {
            /*根据ID加载单据数据*/
            billParams.ProcedureName = "UP_PD_QueryAssemblyBillData";
            billParams.OwnerLoadBilled += new LoadBillEventHandler(billParams_OwnerLoadBilled);

        }
         #region   window事件
                #region
        //单据加载完成后组织单据数据
        internal void billParams_OwnerLoadBilled(LoadBilledEventArgs e)
        {
            // With no tables the bill data is an empty HashObject and no details are built.
            if (e.dtArry == null)
            {
                e.BillData = new HashObject();
                return;
            }
            // An empty header table still yields a HashObject that receives the detail lists.
            IHashObject billData = DbHelper.DataTableFirstRowToObject(e.dtArry[0]);
            if (billData == null)
                billData = new HashObject();
            IHashObject result = billData;
            result["BillType"] = (int)GetBillType();            
            result["Details"] = DbHelper.DataTableToObjectList(e.dtArry[1]);//明细
            // The secondary detail list is built only when a third table exists.
            if (e.dtArry.Length > 2)
            {
                DataTable dtDucument = new DataTable();
                dtDucument = ConvfactorData(e.dtArry[2]);//把ConvFactor值改为（大于1 则为1，比如01010001 ，小于1则分子是小数）
                GetGoodsCustInfo(dtDucument);//增加取商品自定义信息     
                result["DetailsTwo"] = DbHelper.DataTableToObjectList(dtDucument);//副单位
            }
            #region 判断开启强制串码，查询单据明细信息

            // With the setting on, tables 3 and 4 are read and DetailsTwo is cast to a list, so
            // this path expects five result tables.
            if (ConfigData.GeteValue<bool>(ConfigKey.d9_stk_enforce_sn_bill_show, false))
            {
                IHashObjectList SerialArry = DbHelper.DataTableToObjectList(e.dtArry[3]);//串码
                // Serial rows are linked to detail rows by DID equal to BillDID. For example, a
                // detail with DID 12 and two serial rows with BillDID 12 gets SNQty 2 and two
                // entries in Serials.
                foreach (IHashObject items in (IHashObjectList)result["Details"])
                {
                    IHashObjectList serials = new HashObjectList();
                    foreach (IHashObject value in SerialArry)
                    {
                        if (Convert.ToInt32(items["DID"]) == Convert.ToInt32(value["BillDID"]))
                        {
                            IHashObject serial = new HashObject();
                            serial["Serial"] = value["Serial"];
                            serial["Remark"] = value["Remark"];
                            serials.Add(serial);
                        }
                    }
                    items["SNQty"] = serials.Count;
                    items["Serials"] = serials;
                }
                IHashObjectList SerialArry2 = DbHelper.DataTableToObjectList(e.dtArry[4]);//串码2
                // The same matching is applied to the secondary details, using the second serial
                // table.
                foreach (IHashObject items in (IHashObjectList)result["DetailsTwo"])
                {
                    IHashObjectList serials = new HashObjectList();
                    foreach (IHashObject value in SerialArry2)
                    {
                        if (Convert.ToInt32(items["DID"]) == Convert.ToInt32(value["BillDID"]))
                        {
                            IHashObject serial = new HashObject();
                            serial["Serial"] = value["Serial"];
                            serial["Remark"] = value["Remark"];
                            serials.Add(serial);
                        }
                    }
                    items["SNQty"] = serials.Count;
                    items["Serials"] = serials;
                }
            }
            #endregion
            // BillData is assigned only after all lists are attached; on the null-table path above
            // it is set early instead.
            e.BillData = result;
        }        
                #endregion
         #endregion
    }
}
