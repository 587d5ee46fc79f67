using Galbenia.Task;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 进销存设置变更前的检查：每项由存储过程 UP_SS_<检查名> 在账套库中回答，返回值大于 0 为真
    /// </summary>
    public class SysCfgDAL : DALParent
    {
        public SysCfgDAL(Task db)
            : base(db)
        {
        }

        /// <summary>
        /// 是否有调货单
        /// </summary>
        public bool CheckAllotCondition()
        {
            return Check("UP_SS_CheckAllotCondition");
        }

        /// <summary>
        /// 能否变更序列号管理
        /// </summary>
        public bool CheckSNoCondition()
        {
            return Check("UP_SS_CheckSNoCondition");
        }

        /// <summary>
        /// 能否变更是否启用（checkType 为检查的项目）
        /// </summary>
        public bool CheckUsedCondition(int checkType)
        {
            Db.AddParameter("@CheckType", checkType);
            return Check("UP_SS_CheckUsedCondition");
        }

        /// <summary>
        /// 是否有负库存商品
        /// </summary>
        public bool QueryIsHasNegative()
        {
            return Check("UP_SS_QueryIsHasNegative");
        }

        /// <summary>
        /// 能否修改成本方法（costMethod 为新的成本方法）
        /// </summary>
        public bool CheckHasDifMethod(int costMethod)
        {
            Db.AddParameter("@CostMethod", costMethod);
            return Check("UP_SS_CheckHasDifMethod");
        }

        /// <summary>
        /// 门店服务商品是否启用
        /// </summary>
        public bool CheckIsHaveServiceGoods()
        {
            return Check("UP_SS_CheckIsHaveServiceGoods");
        }

        /// <summary>
        /// 能否修改数量小数位
        /// </summary>
        public bool CheckQtyDigitCanSet()
        {
            return Check("UP_SS_CheckQtyDigitCanSet");
        }

        /// <summary>
        /// 能否修改单价小数位
        /// </summary>
        public bool CheckPriceDigitCanSet()
        {
            return Check("UP_SS_CheckPriceDigitCanSet");
        }

        /// <summary>
        /// 能否修改折扣小数位
        /// </summary>
        public bool CheckDiscountDigitCanSet()
        {
            return Check("UP_SS_CheckDiscountDigitCanSet");
        }

        /// <summary>
        /// 能否修改税率小数位
        /// </summary>
        public bool CheckTaxDigitCanSet()
        {
            return Check("UP_SS_CheckTaxDigitCanSet");
        }

        /// <summary>
        /// 能否修改换算比小数位
        /// </summary>
        public bool CheckConRateDigitCanSet()
        {
            return Check("UP_SS_CheckConRateDigitCanSet");
        }

        private bool Check(string procedureName)
        {
            return Db.ExecuteReturnValueProcedure(procedureName) > 0;
        }
    }
}
