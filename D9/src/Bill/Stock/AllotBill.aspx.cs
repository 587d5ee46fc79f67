/*
 * Runs the transfer bill page, which works with an outgoing and an incoming warehouse. It adds an
 * inspection flag and a request permission to Context. Loading turns the stored procedure's tables
 * into a header with Details and, under serial-number management, a serial list for each line. Two
 * web methods answer page lookups. One finds a goods item's default position in a warehouse,
 * falling back to a position of the warehouse itself. The other merges the details of both
 * warehouses into one object. SysConfig adds the transfer-bill settings to the keys the base class
 * binds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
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
    [Pluggable("AllotBill")] 
    public partial class AllotBill : BillPageParent<AllotBillModel>
    {
        public override void Initialize()
        {
            base.Initialize();
            // True only when the AllotInspect setting equals 1.
            Context["AllotInspect"] = ConfigData.GeteValue<int>(ConfigKey.AllotInspect) == 1;
        }

        public override BillType GetBillType()
        {
            return BillType.AllotBill;
        }

        protected override void LoadBill(LoadBillParams billParams)
        {
            billParams.ProcedureName = "UP_PD_QueryAllotBillData";
            billParams.OwnerLoadBilled += data =>
            {
                // With no result tables the page gets an empty bill object.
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
                            // Serials are matched to details by DID against BillDID. A detail with
                            // no match gets SNQty 0 and an empty list. Each detail scans the whole
                            // serial list.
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

        protected override int GetMenuId()//单据页面
        {
            return (int)MenuId.AllotBill;
        }

        protected override void BindLimit()
        {
            base.BindLimit();
            // Granted to the user with UserId 1 whatever the permission check returns.
            Context["ReqLimit"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1410710);
        }

        /// <summary>
        /// 获取商品在指定仓库的默认库位
        /// </summary>
        /// <param name="GoodsID">商品ID</param>
        /// <param name="WhsID">仓库ID</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetDefultWhsPt(int GoodsID, int WhsID)
        {
            IHashObject defultWhsPt = new HashObject();
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT gd.WhsPtID, wp.WhsPtName FROM BD_Goods_DftWhs gd");
            sql.Append(" LEFT JOIN BD_Whs_Position wp ON gd.WhsPtID = wp.WhsPtID");
            // Requires an active position (Stt=1). Because this filter is on the joined table, a
            // default with no matching position row is dropped as well.
            sql.Append(" WHERE gd.GoodsID = @GoodsID AND gd.WhsID =@WhsID AND wp.Stt=1");
            using (Task task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@GoodsID", GoodsID);
                task.AddParameter("@WhsID", WhsID);
                DataRow ptRow = task.ExecuteFirstRowSQL(sql.ToString());
                // When the goods has no usable default, the query takes the first active position
                // of WhsPtType 1 in the warehouse. If neither query finds a row, an empty object
                // is returned.
                ptRow = ptRow == null ? task.ExecuteFirstRowSQL(string.Format("SELECT WhsPtID, WhsPtName FROM dbo.BD_Whs_Position WHERE WhsID = {0} AND WhsPtType =1 AND Stt=1", WhsID)) : ptRow;
                if (ptRow != null)
                {
                    // Columns are read by index, so both select lists must keep the ID first and
                    // the name second.
                    defultWhsPt["WhsPtID"] = Convert.ToInt32(ptRow[0]);
                    defultWhsPt["WhsPtName"] = ptRow[1].ToString();
                }
            }
            return defultWhsPt;
        }

        protected override void SysConfig(ref IList<ConfigKey> configList, ref bool isBindConfig)
        {
            base.SysConfig(ref configList, ref isBindConfig);
            // Runs after the base keys are added, so the transfer-bill settings are bound along
            // with them.
            configList.Add(ConfigKey.AllotBillSet);
        }

        [WebMethod]
        public IHashObject GetExpandData(int InWhsID, int OutWhsID)
        {
            IHashObject result = new HashObject();
            using (DbHelper task = new DbHelper(SessionManager.ConnectionString))
            {
                task.AddParameter("@InWhsID", InWhsID);
                // The aliases prefix In and Out so that both warehouse rows can share one object
                // without key clashes. The second row's values are copied into this result.
                result = task.SelectFirstRow(@"SELECT WhsNO InWhsNO,Tel InWhs_Tel,LinkMan InWhs_LinkMan,Address InWhs_Address,Remark InWhs_Remark FROM dbo.BD_Whs WHERE WhsID=@InWhsID ");
                task.AddParameter("@OutWhsID", OutWhsID);
                task.SelectFirstRow(@"SELECT WhsNO OutWhsNO,Tel OutWhs_Tel,LinkMan OutWhs_LinkMan,Address OutWhs_Address,Remark OutWhs_Remark FROM dbo.BD_Whs WHERE WhsID=@OutWhsID ").CopyTo(result);
            }
            return result;
        }
    }
}
