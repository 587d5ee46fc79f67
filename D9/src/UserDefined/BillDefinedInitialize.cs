/*
 * Loads user-defined field records and formula-expansion columns from the account database with
 * Dapper, then builds control XElements for each configured module. XElementListByUserDefine picks
 * the data source and groups the records by DefinedID. For each module element whose ConfigID
 * matches a group, it hands that group, the module element and Type to XElementModel, and stores
 * the resulting list in ConfigModelXElement keyed by ConfigID. The query methods share
 * AccountConnection and return rows shaped as UserDefinedModel. Formula rows get fixed
 * DefinedType, DataType and flag values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using D9.BLL;
using Dapper;

namespace D9.UserDefined
{
    public class BillDefinedInitialize
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int Type;
        /// <summary>
        /// 控件Key 对应 控件集合Value
        /// </summary>
        public IDictionary<int,List<XElement>> ConfigModelXElement;
        /// <summary>
        /// 根据菜单配置生成自定义字段列
        /// </summary>
        /// <param name="configModules">菜单配置列表</param>
        public void XElementListByUserDefine(List<XElement> configModules, IDictionary<int, int> configID)
        {
            ConfigModelXElement = new Dictionary<int, List<XElement>>();
            //获取所有自定义字段并排序（按定义ID）
            List<UserDefinedModel> all = new List<UserDefinedModel>();
            // Only a map with exactly one entry whose value is 30121 takes this branch; its rows
            // come from the formula table for bill type 3012, each tagged with DefinedID 30121.
            // Any other map, including one with several entries, loads the stored user-defined
            // fields for all its values.
            if (configID.Count == 1 && configID.FirstOrDefault().Value == 30121)
            {
                //审核工作台特殊处理
                all = GetFormulaExpandData(3012, configID.FirstOrDefault().Value);
            }
            else
            {
                //单据自定义
                all = GetUserDefine(configID.Values.ToList());
                // GetFormulaExpandData reads modellist[0], so it is only called on a non-empty
                // list. It appends its rows to all in place.
                if (all != null && all.Count != 0)
                {
                    //红黑头　公式扩展
                    GetFormulaExpandData(all);
                }
            }
            //自定义字段  汇总表自定义定义ID为1 配置明细表自定义定义为0
            if (all == null || all.Count == 0)
            {
                return;
            }

            // The keys come from GroupBy, so they are unique and Add cannot throw here. Each group
            // is sorted by ID before use.
            IDictionary<int, List<UserDefinedModel>> UserParamOrderSetting = new Dictionary<int, List<UserDefinedModel>>();
            all.GroupBy(item => item.DefinedID).ToList().ForEach(item =>
            {
                UserParamOrderSetting.Add(item.Key, item.ToList().OrderBy(node => node.ID).ToList());
            });
            for (int i = 0; i < configModules.Count; i++)
            {
                // Each module element must carry a numeric ConfigID attribute, because int.Parse
                // throws otherwise. If two modules share a ConfigID that has a group, the second
                // Add throws.
                int ConfigID = int.Parse(configModules[i].Attribute("ConfigID").Value);
                List<XElement> xlist = new List<XElement>();
                var by = UserParamOrderSetting.Where(item => item.Key == ConfigID);
                if (by != null && by.Count() != 0)
                {
                    XElementModel model = new XElementModel(by.FirstOrDefault().Value, configModules[i], Type);
                    xlist = model.CreateMoldelXElement();
                    ConfigModelXElement.Add(ConfigID, xlist);
                }
            }
        }
        /// <summary>
        /// 账套数据库的连接（按连接字符串所配置的数据提供程序）
        /// </summary>
        private static IDbConnection AccountConnection()
        {
            // The provider factory is chosen from the session's connection string, and the
            // connection is returned unopened. Dapper's Query opens and closes a closed connection
            // itself, and each caller disposes it with using.
            IDbConnection conn = Galbenia.Web.Script.DbHelper.GetProviderFactory(SessionManager.ConnectionString).CreateConnection();
            conn.ConnectionString = SessionManager.ConnectionString;
            return conn;
        }

        /// <summary>
        /// 获取所有的用户自定义字段
        /// </summary>
        /// <param name="configModuleIDs">配置菜单模块ID List </param>
        /// <returns></returns>
        public List<UserDefinedModel> GetUserDefine(List<int> configModuleIDs)
        {
            List<UserDefinedModel> all = new List<UserDefinedModel>();
            using (IDbConnection conn = AccountConnection())
            {
                DynamicParameters param = new DynamicParameters();
                param.Add("@configModuleID", configModuleIDs);
                // Dapper expands the list parameter into one parameter per ID for the IN clause.
                // Newlines (char(10)) in the dropdown text are replaced with ※ because the
                // dropdown builders split on that character; for example A, newline, B arrives as
                // A※B.
                string sql = "SELECT BillType,DefinedType,DataType,DefinedName,DefinedID,DefinedDataField,DisplayName,IsShow,IsRequired,REPLACE(dropdownitems,char(10),'※') DropDownItems FROM SS_BillDefinedSet WHERE definedid IN @configModuleID";
                all = conn.Query<UserDefinedModel>(sql, param).ToList();
            }
            return all;
        }
        /// <summary>
        /// 获取一种单据的用户自定义字段
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public List<UserDefinedModel> GetUserDefine(int billType)
        {
            using (IDbConnection conn = AccountConnection())
            {
                // Same columns and newline replacement as the list overload, but filtered by bill
                // type instead of by DefinedID.
                return conn.Query<UserDefinedModel>("SELECT BillType,DefinedType,DataType,DefinedName,DefinedID,DefinedDataField,DisplayName,IsShow,IsRequired,REPLACE(dropdownitems,char(10),'※') DropDownItems FROM SS_BillDefinedSet WHERE BillType = @billType", new { billType }).ToList();
            }
        }
        /// <summary>
        /// 获取所有公式扩展
        /// </summary>
        /// <param name="modellist">modellist中包含billType和definedID 如果是200111 直接生成转换模板124
        /// 扩展到用户自定义列的公式扩展 验证公式取红字表头的公式
        /// </param>
        /// <returns></returns>
        public void GetFormulaExpandData(List<UserDefinedModel> modellist)
        {
            // Precondition: modellist is non-empty. The first record's bill type decides which
            // formula rows are read.
            var billType = modellist[0].BillType;
            // OrderByDescending is stable, so ties keep list order. Example: a record with
            // DefinedType 0 and DefinedID 11, followed by one with DefinedType 1 and DefinedID 12,
            // gives id 12.
            var id = modellist.OrderByDescending(a => a.DefinedType).ToList()[0].DefinedID;

            List<UserDefinedModel> list = new List<UserDefinedModel>();
            //扩展表头的公式
            if (billType == 1001 || billType == 2001)
            {
                // For these two bill types the formula rows come from two fixed bill-type codes.
                // Each row's DefinedID is its own BillType, so the rows group under those codes
                // rather than under id.
                string str = "20011,20012";
                if (billType == 1001)
                {
                    str = "10011,10012";
                }
                using (IDbConnection conn = AccountConnection())
                {
                    // Every formula row becomes a shown, optional field with DefinedType 1 and
                    // DataType 1, which BillDefinedControl turns into a number column. The listed
                    // standard data fields are excluded. str only ever holds one of the two fixed
                    // literals.
                    string sql = @"SELECT BillType,1 as DefinedType,1 as DataType,ColumnName as DefinedName,BillType AS DefinedID,ColumnDataField AS DefinedDataField,ColumnName AS DisplayName,1 AS IsShow,0 AS IsRequired, '' AS DropDownItems FROM SS_BillFormula
  WHERE BillType IN (" + str + ") and ColumnDataField NOT IN ('total','qty','price','DeputyUnitQty','DiscTotal','DiscPrice','TaxPrice','TaxTotal','GoodsCostTotal')";
                    list = conn.Query<UserDefinedModel>(sql).ToList();
                }
            }
            else
            {
                using (IDbConnection conn = AccountConnection())
                {
                    DynamicParameters param = new DynamicParameters();
                    param.Add("@BillType", billType);
                    param.Add("@DefinedID", id);
                    // Here all rows take the computed id as DefinedID, so they join that record's
                    // group in XElementListByUserDefine.
                    string sql = @"SELECT BillType,1 as DefinedType,1 as DataType,ColumnName as DefinedName,@DefinedID AS DefinedID,ColumnDataField AS DefinedDataField,ColumnName AS DisplayName,1 AS IsShow,0 AS IsRequired, '' AS DropDownItems FROM SS_BillFormula
  WHERE BillType=@BillType   and ColumnDataField NOT IN ('total','qty','price','DeputyUnitQty','DiscTotal','DiscPrice','TaxPrice','TaxTotal','GoodsCostTotal')";
                    list = conn.Query<UserDefinedModel>(sql, param).ToList();
                }
            }

            // The rows are appended to the caller's list, which is how XElementListByUserDefine
            // receives them; nothing is returned.
            foreach (var dt in list)
            {
                modellist.Add(dt);
            }
        }

        /// <summary>
        /// 获取单号或订单的公式扩展
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="definedId">定义ID</param>
        /// <returns></returns>
        public List<UserDefinedModel> GetFormulaExpandData(int billType, int definedId)
        {
            // Same query as the second branch of the overload above, but with explicit arguments,
            // and the rows are returned as a new list instead of appended.
            List<UserDefinedModel> list = new List<UserDefinedModel>();
            using (IDbConnection conn = AccountConnection())
            {
                DynamicParameters param = new DynamicParameters();
                param.Add("@BillType", billType);
                param.Add("@DefinedID", definedId);
                string sql = @"SELECT BillType,1 as DefinedType,1 as DataType,ColumnName as DefinedName,@DefinedID AS DefinedID,ColumnDataField AS DefinedDataField,ColumnName AS DisplayName,1 AS IsShow,0 AS IsRequired, '' AS DropDownItems FROM SS_BillFormula
  WHERE BillType=@BillType   and ColumnDataField NOT IN ('total','qty','price','DeputyUnitQty','DiscTotal','DiscPrice','TaxPrice','TaxTotal','GoodsCostTotal')";
                list = conn.Query<UserDefinedModel>(sql, param).ToList();
            }
            return list;
        }
    }
}
