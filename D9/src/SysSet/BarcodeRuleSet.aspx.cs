/*
 * Lists the barcode rule settings and saves them through BarcodeRuleBLL. Initialize builds the
 * selectable fields as a comma-separated value=text list and loads the rules. It passes request by
 * ref, so whatever the query leaves in it is published as Info.
 */
using System;
using System.Text;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using D9.Model.SysSet;
using Galbenia.Task;

namespace D9.SysSet
{
    [Galbenia.Web.Script.NeedLogin]
    public class BarcodeRuleSet : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["FieldList"] = this.GetFieldList();
            IHashObject request = new HashObject();
            base.Context["DataSource"] = m_BLL.QueryBarcodeRuleSet(ref request);
            base.Context["Info"] = request;
        }

        [WebMethod]
        public IResultData Save(BarcodeRuleData data)
        {
            return m_BLL.Save(data);
        }

        private string GetFieldList()
        {
            StringBuilder sb = new StringBuilder();
            Array values = Enum.GetValues(typeof(BarcodeRuleSetField));

            foreach (BarcodeRuleSetField key in values)
            {
                bool isvisible = true;
                // The two extra delivery-number fields appear only when 启用单据配送单号 is 1 and that
                // field's display name is not blank; the trace-code field needs 启用溯源功能 set to 1.
                if (key == BarcodeRuleSetField.配送单号2 || key == BarcodeRuleSetField.配送单号3)
                {
                    ConfigKey ConfigKey = key == BarcodeRuleSetField.配送单号2 ? ConfigKey.单据明细配送单号2显示名称 : ConfigKey.单据明细配送单号3显示名称;
                    isvisible = ConfigData.GeteValue<int>(ConfigKey.启用单据配送单号, 0) == 1 && !string.IsNullOrWhiteSpace(ConfigData.GeteValue<string>(ConfigKey, string.Empty));
                }
                else if (key == BarcodeRuleSetField.溯源码)
                {
                    isvisible =ConfigData.GeteValue<int>(ConfigKey.启用溯源功能,0)==1 ;
                }

                if (isvisible)
                {
                    // Each visible field adds its integer value and description, with a comma
                    // before every entry but the first, giving a list such as "2=X,5=Y".
                    sb.AppendFormat("{0}{1}={2}", sb.Length > 0 ? "," : string.Empty, (int)key, EnumDescription.GetFieldText(key));
                }
            }
            return sb.ToString();
        }

        private BarcodeRuleBLL m_BLL = new BarcodeRuleBLL();
    }
}
