using D9.Model;
using System.Collections.Generic;
using D9.Interface.Model;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 生成条码规则参数
    /// </summary>
    public class BarcodeRuleData
    {
        /// <summary>
        /// 条码规则参数列表
        /// </summary>
        public List<BarcodeRuleInfo> RuleData = new List<BarcodeRuleInfo>();

        /// <summary>
        /// 条码规则ID
        /// </summary>
        public string IDCode { get; set; }
    }
}
