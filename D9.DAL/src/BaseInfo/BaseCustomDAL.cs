/*
 * Reads and writes the user-defined extra values ("custom items") attached to base records. The
 * display text of a CustBaseType value is split on a comma: the first part names the
 * item-definition table and the second names the value table. The value table has one row per
 * BaseID with columns CustVal1..CustValN. QueryCustomItems lists the visible item definitions and,
 * for an existing record, loads each item's stored value, either as raw text or joined to a lookup
 * table for its display text. SaveCustomData upserts the whole value row, and DeleteCustomData
 * removes it. Save and delete report failures through the shared result object instead of
 * throwing.
 */
namespace D9.DAL.BaseInfo {
    using System;
    using Galbenia.Task;
    using Galbenia.Web.Script;
    using D9.Interface.Model;
    using D9.Model;
    using D9.Model.BaseInfo;

    public class BaseCustomDAL : DALParent {

        private string customQuerySql = "SELECT CustItemID, CustItemName, SourceType, Source FROM dbo.{0} WHERE IsShow = 1 ";
        private string customTextQuerySql = "SELECT a.CustVal{0} FROM dbo.{1} a WHERE a.BaseID = @BaseID ";
        /// <summary>
        /// {0} is the item ID forming CustValN, {1} the display column, {2} the value table, {3}
        /// the lookup table and {4} its key column. The key is cast to VARCHAR(50) because the
        /// stored value is compared as text.
        /// </summary>
        private string customValQuerySql = "SELECT a.CustVal{0}, b.{1} AS Txt FROM dbo.{2} a INNER JOIN dbo.{3} b ON a.CustVal{0} = CAST(b.{4} AS VARCHAR(50)) WHERE a.BaseID = @BaseID ";
        private string queryCustTypeNameSql = "SELECT CustTypeID,TypeCode,TypeName FROM dbo.BD_Custom_Type WHERE CustTypeID = @CustTypeID";

        public BaseCustomDAL(Task db)
            : base(db) {

        }

        public BaseCustomDAL() {

        }
        /// <summary>
        /// 查询自定义项目
        /// </summary>
        /// <param name="type"></param>
        /// <param name="BaseID"></param>
        /// <returns></returns>
        public IHashObjectList QueryCustomItems(CustBaseType type, int BaseID) {
            // strArray[0] is the item-definition table and strArray[1] is the value table holding
            // the CustVal columns.
            string[] strArray = EnumDescription.GetField(type).EnumDisplayText.Split(',');
            IHashObjectList source = Db.Select(string.Format(this.customQuerySql, strArray[0]));
            if (source == null) {
                // A null result is replaced by an empty list, so callers always get a list.
                source = new HashObjectList();
            }
            IHashObjectList list = source;
            if (list.Count > 0) {
                foreach (IHashObject item in list) {
                    string sql = string.Empty;
                    bool isSelector = true;
                    // SourceType 1 is free text, 2 is a lookup chosen by the item's Source enum,
                    // and 3 is a lookup into BD_Custom. Any other value leaves sql empty.
                    int sourceType = Convert.ToInt16(item["SourceType"]);
                    // When BaseID is 0 or less there is no saved row to read, so every item gets
                    // an empty CustData.
                    if (BaseID > 0) {
                        switch (sourceType) {
                            case 1:
                                sql = string.Format(this.customTextQuerySql, item["CustItemID"], strArray[1]);
                                isSelector = false;
                                break;

                            case 2:
                                sql = this.GetSql(item, strArray[1]);
                                break;

                            case 3:
                                sql = string.Format(this.customValQuerySql, new object[] { item["CustItemID"], "CustName", strArray[1], "BD_Custom", "CustID" });
                                break;
                        }
                    }
                    string custVal = string.Format("CustVal{0}", item["CustItemID"]);

                    if (string.IsNullOrWhiteSpace(sql)) {
                        item["CustData"] = string.Empty;
                    }
                    else {
                        Db.AddParameter("@BaseID", BaseID);
                        IHashObject row = Db.SelectFirstRow(sql);
                        // Lookup items store the whole row, which holds the value and Txt. Text
                        // items store only their CustValN value. A missing row yields an empty
                        // string.
                        item["CustData"] = ((row != null) ? (isSelector ? row : row[custVal]) : string.Empty);
                    }
                    // The flag depends only on sourceType, so unknown types also count as
                    // selectors.
                    item["isSelector"] = sourceType != 1;
                }
            }
            return list;
        }

        private string GetSql(IHashObject  custData, string custValTB) {
            string sql = string.Empty;
            Source result = Source.None;
            // If Source does not parse as the enum, the empty sql leaves the item's CustData
            // empty. EnumCaption holds "keyColumn,textColumn" and EnumDisplayText names the lookup
            // table. For example, a caption of "ID,Name" joins on b.ID and returns b.Name as Txt.
            if (Enum.TryParse<Source>(custData["Source"].ToString(), out result)) {
                EnumDescription description = EnumDescription.GetField(result);
                string[] strArray = description.EnumCaption.Split(',');
                sql = string.Format(this.customValQuerySql, new object[] { custData["CustItemID"], strArray[1], custValTB, description.EnumDisplayText, strArray[0] });
            }
            return sql;
        }

        public void SaveCustomData<Tmodel>(CustBaseType custBaseType, Tmodel model, ref IResultData result)
            where Tmodel : IModel
        {
            EnumDescription mainPrf=EnumDescription.GetField(custBaseType);
            string[] strArray = mainPrf.EnumDisplayText.Split(',');
            Type t = typeof(CustomDataModel);//常用字段
            string sql = string.Format(@"IF EXISTS(SELECT 1 FROM dbo.{0} WHERE BaseID = @BaseID)
                                                        UPDATE dbo.{0} SET BaseID = BaseID {1} WHERE BaseID = @BaseID
                                                    ELSE 
                                                        INSERT INTO dbo.{0}(BaseID {2}) VALUES (@BaseID {3})", strArray[1], "{0}", "{1}", "{2}");
            // The number of CustVal columns equals the number of public fields on CustomDataModel.
            // The model must expose CustVal1..CustValN as public fields, or GetField returns null
            // and the call throws outside the try.
            int length = t.GetFields().Length;
            Type mType = model.GetType();
            for (int i = 1; i <= length; i++) {
                string sFiledName = string.Concat("CustVal", i.ToString());
                Db.AddParameter("@" + sFiledName, mType.GetField(sFiledName).GetValue(model));
                // Each pass fills every slot with a fragment followed by a fresh slot. After two
                // fields the SET part reads "BaseID = BaseID ,CustVal1 = @CustVal1 ,CustVal2 =
                // @CustVal2 {0}". The final Format closes all three slots with empty strings.
                sql = string.Format(sql, "," + sFiledName + " = @" + sFiledName + " {0}", "," + sFiledName + " {1}", ", @" + sFiledName + " {2}");
            }
            // The BaseID value is read from the model field named by the enum's EnumCaption.
            Db.AddParameter("@BaseID", mType.GetField(mainPrf.EnumCaption).GetValue(model));
            try {
                Db.ExecuteNonQuerySQL(string.Format(sql, string.Empty, string.Empty, string.Empty));
            }
            catch (Exception exception) {
                // On success the result is left untouched, so it keeps whatever state the caller
                // set. On failure it carries the raw exception message.
                result.IsSuccess = false;
                result.CustomData = exception.Message;
            }
        }

        public void DeleteCustomData(CustBaseType custBaseType, int BaseID, ref IResultData result) {
            string[] strArray = EnumDescription.GetField(custBaseType).EnumDisplayText.Split(',');
            // The existence guard makes deleting a record that has no custom values a no-op.
            string sql = string.Format("IF EXISTS(SELECT 1 FROM dbo.{0} WHERE BaseID = @BaseID)\r\n                                                        DELETE FROM dbo.{0} WHERE BaseID = @BaseID", strArray[1]);
            Db.AddParameter("@BaseID", BaseID);
            try {
                Db.ExecuteNonQuerySQL(sql);
            }
            catch (Exception exception) {
                result.IsSuccess = false;
                result.CustomData = exception.Message;
            }
        }

        public string QueryCustTypeName(int CustTypeID) {
            string typeName = string.Empty;
            Db.AddParameter("@CustTypeID", CustTypeID);
            IHashObject row = Db.SelectFirstRow(this.queryCustTypeNameSql);
            if (row != null) {
                typeName = row["TypeName"].ToString();
            }
            // An unknown CustTypeID returns an empty string.
            return typeName;
        }
    }
}
