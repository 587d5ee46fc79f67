/*
 * Wraps BarcodeRuleDAL to query and save barcode rule settings.
 */
using System;
using System.Data.Common;
using Galbenia.Web.Script;
using D9.DAL.SysSet;
using D9.Model;
using D9.Interface.Model;
using D9.Model.SysSet;

namespace D9.BLL.SysSet
{
    public class BarcodeRuleBLL
    {
        /// <summary>
        /// The initializer reads SessionManager.ConnectionString when the object is constructed, so
        /// a session must exist at that point.
        /// </summary>
        BarcodeRuleDAL m_BarcodeRuleDAL = new BarcodeRuleDAL(SessionManager.ConnectionString, String.Empty);

        public IHashObjectList QueryBarcodeRuleSet(ref IHashObject MainData)
        {
            return m_BarcodeRuleDAL.QueryBarcodeRuleSet(ref MainData);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public IResultData Save(BarcodeRuleData data)
        {
            IResultData result = new ResultData();
            // Only IsSuccess is set, taken from the DAL's boolean.
            result.IsSuccess = m_BarcodeRuleDAL.SaveBarcodeRuleSet(data);
            return result;
        }
    }
}
