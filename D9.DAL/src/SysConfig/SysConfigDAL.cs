/*
 * Looks up one configuration value by name in SS_OtherCfg and returns it as a string, or an empty
 * string when the query returns no row.
 */
using Galbenia.Web.Script;
using System.Linq;
using D9.Interface.Model;
using D9.Model.SysSet;
using D9.Model;
using StructureMap;
using D9.Common;
using ICSharpCode.SharpZipLib.Zip;

namespace D9.DAL.SysConfig
{
    public class SysConfigDAL : DALParent
    {
        public string GetSS_OtherCfgValue(string CfgName)
        {
            string result = "";
            // The "top 1" limit means a name stored more than once still yields a single value.
            string sql = @"select top 1 cfgvalue from SS_OtherCfg where cfgname=@cfgname";
            Db.AddParameter("@cfgname", CfgName);
            IHashObject hash= Db.SelectFirstRow(sql);
            if(hash!=null && hash.Count>0)
            {
                result=System.Convert.ToString(hash["cfgvalue"]);
            }
            return result;
        }
    }
}
