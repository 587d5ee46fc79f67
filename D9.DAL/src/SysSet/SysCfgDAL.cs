using Galbenia.Task;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 进销存设置的变更检查, run before a setting is changed. Where the data is in tables the code
    /// names (BD_Goods, PD_GoodsStock, PD_AllotBill) the check reads them; the others are the
    /// UP_SS_Check* procedures, whose RETURN value 1 says the setting may be changed.
    /// </summary>
    public class SysCfgDAL : DALParent
    {
        public SysCfgDAL(Task db)
            : base(db)
        {
        }

        /// <summary>
        /// 是否有未验收的调拨单 (PD_AllotBill, not red-cancelled, InspectTag 0)
        /// </summary>
        public bool CheckAllotCondition()
        {
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.PD_AllotBill WHERE Red=0 AND InspectTag=0") > 0;
        }

        /// <summary>
        /// 能否变更序列号管理: only while no goods is kept by serial number (BD_Goods.IsSerial)
        /// </summary>
        public bool CheckSNoCondition()
        {
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Goods WHERE IsSerial=1") == 0;
        }

        /// <summary>
        /// 能否变更 the setting of checkType (UP_SS_CheckUsedCondition)
        /// </summary>
        public bool CheckUsedCondition(int checkType)
        {
            Db.AddParameter("@CheckType", checkType);
            return Allowed("UP_SS_CheckUsedCondition");
        }

        /// <summary>
        /// 是否有负库存商品 (PD_GoodsStock.Qty below 0)
        /// </summary>
        public bool QueryIsHasNegative()
        {
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.PD_GoodsStock WHERE Qty<0") > 0;
        }

        /// <summary>
        /// 是否有成本算法与 costMethod 不同的商品 (BD_Goods.CostMethod)
        /// </summary>
        public bool CheckHasDifMethod(int costMethod)
        {
            Db.AddParameter("@CostMethod", costMethod);
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Goods WHERE CostMethod<>@CostMethod") > 0;
        }

        /// <summary>
        /// 是否已有服务/劳务商品 (BD_Goods.IsService)
        /// </summary>
        public bool CheckIsHaveServiceGoods()
        {
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Goods WHERE IsService=1") > 0;
        }

        /// <summary>
        /// 能否修改数量小数位
        /// </summary>
        public bool CheckQtyDigitCanSet()
        {
            return Allowed("UP_SS_CheckQtyDigitCanSet");
        }

        /// <summary>
        /// 能否修改单价小数位
        /// </summary>
        public bool CheckPriceDigitCanSet()
        {
            return Allowed("UP_SS_CheckPriceDigitCanSet");
        }

        /// <summary>
        /// 能否修改折扣小数位
        /// </summary>
        public bool CheckDiscountDigitCanSet()
        {
            return Allowed("UP_SS_CheckDiscountDigitCanSet");
        }

        /// <summary>
        /// 能否修改税率小数位
        /// </summary>
        public bool CheckTaxDigitCanSet()
        {
            return Allowed("UP_SS_CheckTaxDigitCanSet");
        }

        /// <summary>
        /// 能否修改换算比小数位
        /// </summary>
        public bool CheckConRateDigitCanSet()
        {
            return Allowed("UP_SS_CheckConRateDigitCanSet");
        }

        private bool Allowed(string procedureName)
        {
            return Db.ExecuteReturnValueProcedure(procedureName) == 1;
        }
    }
}
