using D9.BLL.OSMgt;
using D9.DAL.OSMgt;
using D9.DAL.SysSet;
using D9.Interface;
using D9.Interface.Model;
using D9.Model;
using D9.Model.OSMgt;
using Galbenia.Web.Script;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// 系统参数配制 (registered for ISysCfg by RegistryBLL)
    /// </summary>
    [AutoCreateDAL]
    public class ConfigManagerBLL : BLLParent<ConfigManagerDAL, ConfigManagerModel>, ISysCfg
    {
        /// <summary>
        /// 查询: every stored parameter by its ConfigKey name, in Data, with what the settings page
        /// locks or shows by: IsHasProperty1/IsHasProperty2 (the attribute has values),
        /// IsHasUpload (goods were uploaded to the online shop), IsIDRuleWithoutPpt (the shop's
        /// merchant code rule 1 leaves the attributes out of the code), IsChangeAT (the settlement
        /// method may change: the account has not started) and IsWhsPtEnable (the warehouse
        /// position switch may change: no position exists yet).
        /// </summary>
        public IResultData Query<T>(T model)
        {
            IHashObject data = null;
            CreateDbHelper(db =>
            {
                data = DAL.Query();
                data["IsHasProperty1"] = DAL.HasPropertyValues(1);
                data["IsHasProperty2"] = DAL.HasPropertyValues(2);
                data["IsChangeAT"] = !DAL.IsAccountOpen();
                data["IsWhsPtEnable"] = !DAL.HasWhsPosition();
                data["IsIDRuleWithoutPpt"] = OSConfigData.GeteValue<int>(OSConfigKey.MerchantCodeRule, 0, db) == 1;
            });
            data["IsHasUpload"] = new OSSetDAL(ConnectionString, string.Empty).QueryIsHasUploadGoods();
            return new ResultData { Data = data, IsSuccess = true };
        }

        /// <summary>
        /// 保存 the parameters of hashObj named by their ConfigKey.
        /// </summary>
        public IResultData Update(IHashObject hashObj)
        {
            return ResultOf.Run(this, () => DAL.Update(hashObj));
        }

        /// <summary>
        /// 查询省市区: the areas under obj's ParID (the provinces under the root 1 when none is given).
        /// </summary>
        public IResultData QueryArea(IHashObject obj)
        {
            return ResultOf.Data(this, () => DAL.QueryArea(obj.GetValue<int>("ParID", 1)));
        }
    }
}
