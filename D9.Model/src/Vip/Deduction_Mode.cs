namespace D9.Model.Vip
{
    /// <summary>
    /// 允许积分抵现时输入的方式
    /// </summary>
    public enum CentUpTypes
    {
        /// <summary>
        /// 积分递增
        /// </summary>
        RecursiveAdd=1,
        /// <summary>
        /// 积分自动计算
        /// </summary>
        TotalAuto=2,
        /// <summary>
        /// 未设置积分升级方式：销售单不变更会员等级（VipCardService）。代码没有给出它的编号，取未用的 0
        /// </summary>
        None=0,
        /// <summary>
        /// 等级随积分升降（VipCardService 只对它降级），同 TotalAuto
        /// </summary>
        Product=TotalAuto
    }

    /// <summary>
    /// 积分抵现方式输入
    /// </summary>
    public enum DeductionInputType 
    { 
        /*金额转积分*/MoneyToScore=1,  
        /*积分转金额*/ScoreToMoney=2  

    }
}
