/*
 * Supplies company details to reports as master fields named in Chinese. The values are read from
 * ConfigData. Init and SetReportParams accept their calls and do nothing.
 */
using System.Web;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Common;
using D9.Model;
using Galbenia.Web.Common;
using System.Web.SessionState;

namespace D9
{
    public class ReportProvider : IReportInit, IReportConfigInit
    {
        public void AddMasterFields(IHashObject fields)
        {
            fields["公司全名"] = ConfigData.GeteValue<string>(ConfigKey.CompanyName, "");
            fields["公司联系人"] = ConfigData.GeteValue<string>(ConfigKey.LinkMan, "");
            fields["公司电话"] = ConfigData.GeteValue<string>(ConfigKey.Tel, "");
            ///公司地址
            string adress = "";
            // The address is built by joining province, city and area with no separator, skipping
            // any that are blank. The street address is always appended after them. For example,
            // Province "P", City "C", an empty Area and Address "12 X St" give "PC12 X St".
            if (!string.IsNullOrWhiteSpace(ConfigData.GeteValue<string>(ConfigKey.Province, "")))
            {
                adress += string.Format("{0}", ConfigData.GeteValue<string>(ConfigKey.Province, ""));
            }
            if (!string.IsNullOrWhiteSpace(ConfigData.GeteValue<string>(ConfigKey.City, "")))
            {
                adress += string.Format("{0}", ConfigData.GeteValue<string>(ConfigKey.City, ""));
            }
            if (!string.IsNullOrWhiteSpace(ConfigData.GeteValue<string>(ConfigKey.Area, "")))
            {
                adress += string.Format("{0}", ConfigData.GeteValue<string>(ConfigKey.Area, ""));
            }
            adress += ConfigData.GeteValue<string>(ConfigKey.Address, "");
            fields["公司地址"] = adress;
            fields["公司邮编"] = ConfigData.GeteValue<string>(ConfigKey.Postcode, "");
            fields["公司QQ"] = ConfigData.GeteValue<string>(ConfigKey.QQ, "");
        }

        public void Init(HttpSessionState session, ReportConfig config)
        {
        }

        public void SetReportParams(ReportParams reportParams)
        {
        }
    }
}
