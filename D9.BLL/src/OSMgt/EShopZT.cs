using D9.Common;

namespace D9.BLL.OSMgt
{
    /// <summary>
    /// 电商平台账套: the account's binding to the online-shop platform (the company row that
    /// SignUpBLL keeps in OS_Company).
    /// </summary>
    public static class EShopZT
    {
        /// <summary>
        /// 电商平台账套的数据库名: the install's local account database (the Initial Catalog of
        /// the "D9" connection string), the one account set the platform is connected to.
        /// </summary>
        public static string DBName
        {
            get { return LoadDataAccess.GetConfigDBName(); }
        }

        /// <summary>
        /// 当前账套是否绑定了电商企业: a stored company with a non-blank name.
        /// </summary>
        public static bool IsBindCompany()
        {
            var row = new SignUpBLL().GetOSGData();
            return row.Count > 0 && !string.IsNullOrWhiteSpace(row.GetValue<string>("companyname", string.Empty));
        }
    }
}
