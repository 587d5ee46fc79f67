/*
 * Handles saving, checking and confirming purchase order bills through one BuyOrderBillDAL that
 * the BillPost base drives by way of overridden hooks. BillIndexSave records in the draft field
 * whether the saved bill may be confirmed, and ConfirmBill later reads that field, so saving has
 * to happen before confirming. GetCheckDetailList copies the bill's total and its lines into an
 * audit-check object.
 */
#region using

using System;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Script;
using D9.DAL;
using D9.DAL.Bill.Buy;
using D9.DAL.Bill.Sale;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.Bill.Buy;
using D9.Model.Bill.Sale;
using StructureMap;

#endregion

namespace D9.BLL.Bill.Buy
{
    /// <summary>
    /// 采购订货单业务类
    /// </summary>
    [PluggableAttribute("BuyOrderBill")]
    public class BuyOrderBillBLL : BillPost<D9.Model.Bill.BuyOrderBillModel, D9.Model.Bill.BuyOrderBillDetail>
    {
        private BuyOrderBillDAL m_DAL = new BuyOrderBillDAL();

        /// <summary>
        /// Set during BillIndexSave and read by ConfirmBill.
        /// </summary>
        private bool draft = true;

        /// <summary>
        /// 保存进货表头
        /// </summary>
        protected override void BillIndexSave()
        {
            //保存单据表头
            m_DAL.BillIndexSave(bill);

            // For example, IsDraft 1 with AuditStatus Auditing sets draft to false, and
            // ConfirmBill then does nothing.
            draft = bill.IsDraft == 1;
            if (bill.AuditStatus == (int)AuditStatus.Auditing || bill.AuditStatus == (int)AuditStatus.Inital)
            {
                draft = false;
            }
        }

        /// <summary>
        /// 保存进货明细
        /// </summary>
        protected override void BillDetailSave()
        {
            //保存单据表体
            m_DAL.BillDetailSave(bill);
        }

        /// <summary>
        /// 保存进货单据
        /// </summary>
        protected override void Save()
        {
            base.Save();
        }
        public override void ConfirmBill(IResultData result)
        {
            IHashObject obj = new HashObject();
            bool isTwoLevelStore = false;
            try
            {
                // isTwoLevelStore is always false here. The confirm status is set to 0 only when
                // draft is true and IsCanPost allows it.
                if (draft && IsCanPost(isTwoLevelStore))
                {
                    m_DAL.UpdateConfirmStatus(bill.BillCode, 0);
                    result.IsSuccess = true;
                    if (result.CustomData == null)
                    {
                        result.CustomData = new HashObject();
                    }
                    (result.CustomData as IHashObject)["msg"] = string.Format("单据【{0}】确认生效成功", bill.BillCode);
                }

            }
            catch (Exception ex)
            {
                result.IsSuccess = true;
                if (result.CustomData == null)
                {
                    result.CustomData = new HashObject();
                }
                obj["Step"] = 2;
                obj["errCode"] = 2;
                obj["msg"] = string.Format("单据【{0}】保存成功\n确认生效过程中发生异常：{1}", bill.BillCode, ex.Message);
                result.CustomData = obj;
            }
        }

        /// <summary>
        /// 检查表头的正确性
        /// </summary>
        /// <returns></returns>
        protected override bool CheckBillIndex()
        {
            // If CheckBillCode fails, the method returns false and skips the remaining checks.
            if (!CheckBillCode())
                return false;
            //检查员工
            CheckEtype(bill.ElyID);
            //检查部门
            CheckDtype(bill.DeptID);
            //检查单位
            CheckBtype(bill.BTypeID, 1);
            //检查库
            CheckKtype(bill.WhsID, 2);

            return true;
        }

        /// <summary>
        /// 检查表体的正确性
        /// </summary>
        /// <returns></returns>
        protected override bool CheckDetails()
        {
            // The base detail checks run first, then CheckPtype runs on every line.
            if (!base.CheckDetails())
                return false;
            foreach (var item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
            }
            return true;
        }

        /// <summary>
        /// 自动创建备注(过账)
        /// </summary>
        /// <returns></returns>
        protected override string AutoCreateComment()
        {
            // The comment names only the first line's goods, so Details must contain at least one
            // line.
            return string.Format("采购订货【{0}】等给【{1}】：{2}",
                bill.Details[0].GoodsName, bill.BTypeName, bill.ElyName);
        }

        /// <summary>
        /// 设置dbhelper
        /// </summary>
        protected override void SetDbHelper()
        {
            m_DAL.Db = Db;
        }

        /// <summary>
        /// 获取审核用的对象
        /// </summary>
        protected override void GetCheckDetailList()
        {
            // Builds one BillAuditCheckDetail per bill line, copying goods, TaxPrice, UnitID,
            // BSQty and WhsID, under the bill's Total.
            auditCheckBill = new BillAuditCheck()
            {
                Total = bill.Total
            };
            foreach (var item in bill.Details)
            {
                BillAuditCheckDetail detail = new BillAuditCheckDetail()
                {
                    GoodsID = item.GoodsID,
                    GoodsName = item.GoodsName,
                    TaxPrice = item.TaxPrice,
                    UnitID = item.UnitID,
                    BSQty = item.BSQty,
                    WhsID = item.WhsID
                };
                auditCheckBill.listCheckDetail.Add(detail);
            }
        }
    }
}
