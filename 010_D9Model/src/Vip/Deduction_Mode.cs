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
        TotalAuto=2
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
