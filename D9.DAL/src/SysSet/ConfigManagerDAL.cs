using System;
using System.Data;
using D9.Interface.Model;
using D9.Model;
using Galbenia.Web.Script;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 系统参数: every ConfigKey names its table. The parameter tables (SS_SysCfg, SS_Company) hold
    /// CfgName (the key's name) and CfgValue; the attribute names (BD_Ppt_Name) hold PptName by
    /// PptID, the key's rank.
    /// </summary>
    public class ConfigManagerDAL : DALParent
    {
        private const string AttributeNameTable = "BD_Ppt_Name";
        private const string DefaultTable = "SS_SysCfg";

        private static string TableOf(EnumDescription field)
        {
            return field == null || string.IsNullOrWhiteSpace(field.EnumDisplayText) ? DefaultTable : field.EnumDisplayText;
        }

        /// <summary>
        /// 全部系统参数, one entry per ConfigKey name that has a stored value.
        /// </summary>
        public IHashObject Query()
        {
            IHashObject data = new HashObject();
            DataTable sysCfg = Db.ExecuteSQL("SELECT CfgName, CfgValue FROM SS_SysCfg");
            DataTable company = Db.ExecuteSQL("SELECT CfgName, CfgValue FROM SS_Company");
            DataTable pptNames = Db.ExecuteSQL("SELECT PptID, PptName FROM BD_Ppt_Name");
            foreach (ConfigKey key in Enum.GetValues(typeof(ConfigKey)))
            {
                EnumDescription field = EnumDescription.GetField(key);
                string table = TableOf(field);
                if (table == AttributeNameTable)
                {
                    foreach (DataRow row in pptNames.Rows)
                    {
                        if (Convert.ToInt32(row["PptID"]) == field.EnumRank)
                        {
                            data[key.ToString()] = row["PptName"];
                        }
                    }
                    continue;
                }
                foreach (DataRow row in (table == "SS_Company" ? company : sysCfg).Rows)
                {
                    if (Convert.ToString(row["CfgName"]) == key.ToString())
                    {
                        data[key.ToString()] = row["CfgValue"];
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 保存系统参数: each ConfigKey name in data is written to its table (true/false as 1/0),
        /// in one transaction.
        /// </summary>
        public IResultData Update(IHashObject data)
        {
            return SaveTransaction.Run(Db, delegate
            {
                foreach (ConfigKey key in Enum.GetValues(typeof(ConfigKey)))
                {
                    if (key == ConfigKey.None || !data.ContainsKey(key.ToString()))
                    {
                        continue;
                    }
                    object value = data[key.ToString()];
                    if (value is bool)
                    {
                        value = (bool)value ? 1 : 0;
                    }
                    EnumDescription field = EnumDescription.GetField(key);
                    string table = TableOf(field);
                    Db.AddParameter("@Value", value ?? (object)DBNull.Value);
                    if (table == AttributeNameTable)
                    {
                        Db.AddParameter("@PptID", field.EnumRank);
                        Db.ExecuteNonQuerySQL("UPDATE BD_Ppt_Name SET PptName = @Value WHERE PptID = @PptID");
                    }
                    else
                    {
                        Db.AddParameter("@CfgName", key.ToString());
                        Db.ExecuteNonQuerySQL(string.Format("UPDATE {0} SET CfgValue = @Value WHERE CfgName = @CfgName",
                            table == "SS_Company" ? "SS_Company" : DefaultTable));
                    }
                }
            }, "参数保存失败，请重试！");
        }

        /// <summary>
        /// 属性 n (1 or 2) 是否已有属性值 (BD_Goods_Ppt1 / BD_Goods_Ppt2)
        /// </summary>
        public bool HasPropertyValues(int n)
        {
            return Db.ExecuteIntSQL(string.Format("SELECT COUNT(1) FROM dbo.BD_Goods_Ppt{0}", n == 2 ? 2 : 1)) > 0;
        }

        /// <summary>
        /// 是否已建立货位 (BD_Whs_Position)
        /// </summary>
        public bool HasWhsPosition()
        {
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.BD_Whs_Position") > 0;
        }

        /// <summary>
        /// 是否已开账 (D9ZtInfo.IsOpen); false while the account has no D9ZtInfo row.
        /// </summary>
        public bool IsAccountOpen()
        {
            return Db.ExecuteIntSQL("SELECT COUNT(1) FROM dbo.D9ZtInfo WHERE IsOpen=1") > 0;
        }

        /// <summary>
        /// 省市区: the areas in use under ParID (AreaID, AreaName), by number.
        /// </summary>
        public DataTable QueryArea(int parID)
        {
            Db.AddParameter("@ParID", parID);
            return Db.ExecuteSQL("SELECT AreaID, AreaName FROM BD_Area WHERE ParID = @ParID AND Stt = 1 ORDER BY AreaNO");
        }
    }
}
