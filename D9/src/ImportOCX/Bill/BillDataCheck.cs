/*
 * Validates the fields of an imported bill against master data in the database and turns codes
 * into IDs. Each check returns null when the value passes and a user-facing error message when it
 * fails. Out parameters are set to zero or empty first and get real IDs, names or factors only on
 * success. All queries go through the one DbHelper given to the constructor, and each query adds
 * its parameters right before the call that runs it. The constructor first looks up the main and
 * detail table names for the bill type, because the bill-code duplicate check needs them.
 */
using System;
using Galbenia.Web.Script;
using System.Data;
using D9.Model;

namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// 默认数值
    /// </summary>
    public static class DefaultNumberValue
    {
        public static readonly decimal PI = -7.1415926535897932384626m;
        /// <summary>
        /// 单据最小日期
        /// </summary>
        public static readonly DateTime MiniDateTime = new DateTime(1900, 01, 01);
    }
    /// <summary>
    /// 表单检查
    /// </summary>
    public class BillDataCheck
    {
        /// <summary>
        /// Every check in this class queries through this one helper, so all lookups of an instance
        /// share it.
        /// </summary>
        DbHelper dbHelper;
        /// <summary>
        /// 主表
        /// </summary>
        string MainTable;
        /// <summary>
        /// 子表
        /// </summary>
        string DetailTable;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbHelper">数据支持基类</param>
        /// <param name="BillType">单据类型</param>
        public BillDataCheck(DbHelper dbHelper, int BillType)
        {
            // This must be assigned before the next line, because GetTableName already queries
            // through this field.
            this.dbHelper = dbHelper;
            // Fills the MainTable and DetailTable fields by ref. BillIndexCodeRepetitionCheck
            // later puts MainTable into its SQL, so an instance is bound to one bill type.
            GetTableName(BillType, ref MainTable, ref DetailTable);
        }

        /// <summary>
        /// 根据单据类型获取主表子表
        /// </summary>
        /// <param name="BillType">单据类型</param>
        internal void GetTableName(int BillType, ref string MainTable, ref string DetailTable)
        {
            dbHelper.AddParameter("@BillType", BillType);
            DataRow row = dbHelper.ExecuteFirstRowSQL("SELECT BillTable,BillDetail FROM PD_BillType WHERE BillTypeID=@Billtype");
            // Column 0 of the PD_BillType row for this bill type is taken as the main table and
            // column 1 as the detail table.
            MainTable = row[0].ToString();
            DetailTable = row[1].ToString();
        }

        /// <summary>
        /// 录单时间判断
        /// </summary>
        /// <param name="BillDate"></param>
        /// <returns></returns>
        internal string BillDateCheck(DateTime BillDate)
        {
            // DateTime.MinValue is the default of an unset DateTime, so it is reported as a
            // missing date rather than as a date that is too early.
            if (BillDate == DateTime.MinValue)
            {
                return "请填写录单日期";
            }
            // For example, a date one day before MiniDateTime compares below zero and gets the
            // lower-bound message, while MiniDateTime itself passes.
            if (BillDate.CompareTo(DefaultNumberValue.MiniDateTime) < 0)
            {
                return "录单日期不能小于1900-01-01";
            }

            return null;
        }
        /// <summary>
        /// 判断单据编号是否重复或不合规则
        /// </summary>
        /// <param name="billCode">单据编号</param>
        public string BillIndexCodeRepetitionCheck(string billCode)
        {
            // Trimming first makes a code of only spaces count as empty. The lookup below still
            // uses the untrimmed code.
            if (string.IsNullOrEmpty(billCode.Trim()))
            {
                return "单据编号不能为空！";
            }
            else
            {
                // MainTable comes from the PD_BillType lookup, not from the caller, and is placed
                // in the SQL text because a table name can't be a parameter. Any existing row with
                // the same BillCode marks the code as a duplicate.
                string sql = string.Format("SELECT 1 FROM {0} WHERE BillCode = @BillCode ", MainTable);
                dbHelper.AddParameter("@BillCode", billCode);
                if (dbHelper.SelectFirstRow(sql) != null)
                {
                    return "已有相同编号的单据存在！";
                }
            }

            return null;
        }

        public string BTypeCheck(string BTypeCode, out int BTypeID, out string BTypeName)
        {
            // The defaults are set first because out parameters must be assigned on every path, so
            // callers see 0 and empty on each failure.
            BTypeID = 0;
            BTypeName = string.Empty;
            // Only the exact empty string is caught here. The import classes test for null or
            // empty before calling.
            if (BTypeCode == string.Empty)
            {
                return string.Format("往来单位不能为空！");
            }
            // Stt=1 limits the match to active rows, so a disabled partner and an unknown code get
            // the same not-found message.
            string sql = "SELECT BTypeID,BTypeName FROM dbo.BD_Btype WHERE BTypeCode=@BTypeCode AND Stt=1";
            dbHelper.AddParameter("@BTypeCode", BTypeCode);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return "往来单位不存在或停用！";
            }
            BTypeID = Convert.ToInt32(row["BTypeID"]);
            BTypeName = row["BTypeName"].ToString();
            return null;
        }

        public string ETypeCheck(string ElyCode, out int ElyID, out string ElyName)
        {
            ElyID = 0;
            ElyName = string.Empty;
            if (ElyCode == string.Empty)
            {
                return string.Format("经手人不能为空！");
            }
            // Follows the same pattern as BTypeCheck: an employee code becomes an ID and a name,
            // with active employees only.
            string sql = "SELECT ElyID,ElyName FROM dbo.BD_Employee WHERE ElyCode=@ElyCode AND Stt=1";
            dbHelper.AddParameter("@ElyCode", ElyCode);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return "经手人不存在或停用！";
            }
            ElyID = Convert.ToInt32(row["ElyID"]);
            ElyName = row["ElyName"].ToString();
            return null;
        }

        public string DTypeCheck(string DeptCode, out int DeptID)
        {
            DeptID = 0;
            if (DeptCode == string.Empty)
            {
                return string.Format("部门不能为空！");
            }
            // Departments need only the ID. Otherwise the pattern matches BTypeCheck.
            string sql = "SELECT DeptID FROM dbo.BD_Dept WHERE DeptCode=@DeptCode AND Stt=1";
            dbHelper.AddParameter("@DeptCode", DeptCode);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return "部门不存在或停用！";
            }
            DeptID = Convert.ToInt32(row["DeptID"]);
            return null;
        }

        public string KTypeCheck(string WhsNo, out int WhsID, InOutType inout, ConfigInfo configInfo)
        {
            WhsID = 0;
            // The field text of the in/out enum prefixes both warehouse messages, so the user can
            // tell which warehouse failed.
            string inoutType = EnumDescription.GetFieldText(inout);
            if (WhsNo == string.Empty)
            {
                return string.Format("{0}仓库不能为空！", inoutType);
            }
            string sql = "SELECT WhsID FROM dbo.BD_Whs WHERE WhsNO=@WhsNo AND Stt=1";
            dbHelper.AddParameter("@WhsNo", WhsNo);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return string.Format("{0}仓库不存在或者停用！", inoutType);
            }
            WhsID = Convert.ToInt32(row["WhsID"]);
            return null;
        }


        public string WhsPtCheck(string WhsPtNo, int WhsID, out int WhsPtID, ConfigInfo configInfo, int Type = 0)
        {
            WhsPtID = 0;
            string sql = "";

            // There are two paths. When positions are not enabled in the configuration, or no
            // position number is given, the warehouse's active position with WhsPtType=1 is taken
            // as its default. Otherwise the given number must name an active position of this same
            // warehouse. For example, HasWhsPt true with an empty WhsPtNo still takes the default
            // path.
            if (!configInfo.HasWhsPt || string.IsNullOrEmpty(WhsPtNo))
            {
                sql = @"select A.WhsPtID from BD_Whs_Position A,BD_Whs B WHERE A.WhsID=B.WhsID
                        AND B.WhsID=@WhsID and A.Stt=1 AND B.Stt=1 AND A.WhsPtType=1
                    ";
                dbHelper.AddParameter("@WhsPtNo", WhsPtNo);
                dbHelper.AddParameter("@WhsID", WhsID);
                IHashObject row2 = dbHelper.SelectFirstRow(sql);
                if (row2 == null)
                {
                    return "仓库没有可用的默认货位!";
                }
                WhsPtID = Convert.ToInt32(row2["WhsPtID"]);
                return null;
            } 

            // The join on WhsID together with B.WhsID=@WhsID rejects a position number that exists
            // only under another warehouse.
            sql = @"select A.WhsPtID from BD_Whs_Position A,BD_Whs B WHERE A.WhsID=B.WhsID
                    AND B.WhsID=@WhsID AND A.WhsPtNO=@WhsPtNo and A.Stt=1 AND B.Stt=1
                    ";
            dbHelper.AddParameter("@WhsPtNo", WhsPtNo);
            dbHelper.AddParameter("@WhsID", WhsID);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return string.Format("货位编号不存在或货位编号与仓库编号不对应!");
            }
            WhsPtID = Convert.ToInt32(row["WhsPtID"]);
            return null;

        }

        public string PTypeCheck(string GoodsNo, out int GoodsID, out string GoodsName)
        {
            GoodsID = 0;
            GoodsName = string.Empty;
            if (GoodsNo == string.Empty)
            {
                return "商品不能为空！";
            }
            // Goods are matched by number among active rows, giving both the ID and the name for
            // the detail.
            string sql = "SELECT GoodsID,GoodsName FROM dbo.BD_Goods WHERE GoodsNO=@GoodsNo AND Stt=1";
            dbHelper.AddParameter("@GoodsNo", GoodsNo);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return "商品不存在或者停用！";
            }
            GoodsID = Convert.ToInt32(row["GoodsID"]);
            GoodsName = row["GoodsName"].ToString();
            return null;
        }

        public string UnitCheck(string UnitName, int GoodsID, out int UnitID, out decimal Convfactor)
        {
            UnitID = 0;
            Convfactor = 0;
            if (UnitName == string.Empty)
            {
                return "计量单位不能为空！";
            }
            // The unit is matched by name among the price rows of this one goods item, so a unit
            // name that is valid only for other goods fails here. Convfactor from the same row is
            // what callers multiply Qty by to get the base quantity.
            string sql = "SELECT UnitID,Convfactor FROM dbo.BD_Goods_Price WHERE GoodsID=@GoodsID AND Unit=@UnitName";
            dbHelper.AddParameter("@UnitName", UnitName);
            dbHelper.AddParameter("@GoodsID", GoodsID);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return "计量单位不属于商品！";
            }
            UnitID = Convert.ToInt32(row["UnitID"]);
            Convfactor = Convert.ToDecimal(row["Convfactor"]);
            return null;
        }

        public string GoodsPptCheck(int GoodsID, string Ppt1Name, string Ppt2Name, out int Ppt1ID, out int Ppt2ID, ConfigInfo configInfo)
        {
            Ppt1ID = 0;
            Ppt2ID = 0;

            int PptGroupID = 0;

            string sql = "SELECT PptGroupID FROM dbo.BD_Goods g WHERE GoodsID=@GoodsID";
            dbHelper.AddParameter("@GoodsID", GoodsID);

            // The goods' property group decides which first and second property values are
            // allowed.
            PptGroupID = Convert.ToInt32(dbHelper.SelectFirstRow(sql)["PptGroupID"]);

            // A goods item with no group (0) may not carry property values. If both names are
            // empty, the code continues to the group lookups below with group 0.
            if (PptGroupID == 0)
            {
                if (Ppt1Name != "" || Ppt2Name != "")
                {
                    return "商品未设置属性，不能填写属性";
                }
            }

            // ISNULL turns a missing or null value into an empty string, so an empty name matches
            // a group row that has no first property value. The first matching row supplies
            // Ppt1ID.
            sql = "SELECT p1.Ppt1ID FROM BD_Goods_PptGroup p LEFT JOIN dbo.BD_Goods_Ppt1 p1 ON p.Ppt1ID = p1.Ppt1ID WHERE PptGroupID=@PptGroupID AND ISNULL(p1.Value,'')=@Ppt1Name";
            dbHelper.AddParameter("@PptGroupID", PptGroupID);
            dbHelper.AddParameter("@Ppt1Name", Ppt1Name);
            IHashObject row = dbHelper.SelectFirstRow(sql);
            if (row == null)
            {
                return "属性一与商品不匹配";
            }
            Ppt1ID = Convert.ToInt32(row["Ppt1ID"]);

            // The second property is checked on its own against the same group. Each value only
            // has to appear in some row of the group, not in the same row as the first.
            sql = "SELECT p2.Ppt2ID FROM BD_Goods_PptGroup p LEFT JOIN dbo.BD_Goods_Ppt2 p2 ON p.Ppt2ID = p2.Ppt2ID WHERE PptGroupID=@PptGroupID AND ISNULL(p2.Value,'')=@Ppt2Name";
            dbHelper.AddParameter("@PptGroupID", PptGroupID);
            dbHelper.AddParameter("@Ppt2Name", Ppt2Name);
            IHashObject row2 = dbHelper.SelectFirstRow(sql);
            if (row2 == null)
            {
                return "属性二与商品不匹配";
            }
            Ppt2ID = Convert.ToInt32(row2["Ppt2ID"]);
            return null;
        }

        public string ProductEndDateCheck(int GoodsID, string ProductDate, string EndDate)
        {

            string sql = "SELECT DateType FROM BD_Goods WHERE GoodsID = @GoodsID ";
            dbHelper.AddParameter("@GoodsID", GoodsID);

            // DateType 1 means the goods take no dates, so filling either date is an error. Any
            // other value requires both dates, so leaving either one empty is an error. For
            // example, DateType 0 with only ProductDate filled fails.
            if(Convert.ToInt32(dbHelper.SelectFirstRow(sql)["DateType"]) == 1)
            {
              if(!(string.IsNullOrEmpty(ProductDate)) || !(string.IsNullOrEmpty(EndDate))) 
                  return "商品配置不录入生产日期或到期日期，不能填写生产日期或到期日期";
            }else 
            {
                if(string.IsNullOrEmpty(ProductDate) || string.IsNullOrEmpty(EndDate))
                       return "商品配置录入生产日期或到期日期，生产日期和到期日期不能为空";
            }

            return null;
        }


        /// <summary>
        /// 得到商品条码
        /// </summary>
        /// <param name="GoodsID"></param>
        public void GetGoodsBarCode(int GoodsID,out string BarCode)
        {

            // Takes the barcode from the goods' price row with UnitID 1, which is the unit the
            // import classes assign when no unit name is given.
            string sql = @"SELECT BarCode FROM BD_Goods _goods 
	                            INNER JOIN BD_Goods_Price _goodsprice ON _goods.GoodsID = _goodsprice.GoodsID AND _goodsprice.UnitID = 1
	                            WHERE _goods.GoodsID = @GoodsID";

            dbHelper.AddParameter("@GoodsID", GoodsID);

            IHashObject row = dbHelper.SelectFirstRow(sql);
            // When there is no such row, the barcode is empty instead of an error, so a missing
            // barcode never stops the import.
            if(row == null)
            {
                BarCode = "";
                return;
            }
            BarCode = row["BarCode"].ToString();
        }
    }
}
