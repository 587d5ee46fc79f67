/*
 * Reads one value from the other-config settings by its name, running the DAL lookup in a
 * CreateDbHelper scope. The result starts as an empty string and is replaced by whatever the DAL
 * returns.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo;
using D9.DAL.Master;
using D9.DAL.SysConfig;
using D9.DAL.SysSet;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using D9.Model.SysSet;
using StructureMap;

namespace D9.BLL.SysConfig
{
    [AutoCreateDALAttribute()]
    public class SysConfigBLL : BLLParent<SysConfigDAL, Interface.Model.IModel>
    {
        public string GetSS_OtherCfgValue(string CfgName)
        {
            string value = "";
            CreateDbHelper(delegate(Task db)
            {
                value = this.DAL.GetSS_OtherCfgValue(CfgName);
            });
            return value;
        }

    }
}
