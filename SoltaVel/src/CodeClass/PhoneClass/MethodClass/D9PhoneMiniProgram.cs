/*
 * Serves data requests from a mobile mini-program. Each public method deserializes a JSON payload
 * into its nested request model, which derives from PubInterModel and supplies LoginID and DbName.
 * It then builds SQL Server text, runs it against the database picked by DbName, and returns a
 * result code ("1" on data), a message and the data through PublicParmBackClass.PhoneBackResult.
 * The list endpoints share one pattern: an ORDER BY built from a whitelisted SortParam, optional
 * filters appended after "WHERE 1=1", and a page offset derived from CountNub and PageSize.
 * Tree-shaped master data is flattened by UNIONing category rows (Sonnum 99) with leaf rows
 * (Sonnum 0), with each parent found by trimming five characters off a category Path.
 */
using SoltaVel.Common;
using SoltaVel.DBManager;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;


namespace SoltaVel.CodeClass.PhoneClass.MethodClass
{
    /// <summary>
    /// Request and response models sit next to the endpoint that uses them. The JSON property names
    /// a client sends must match these property names for Json.NET to fill them. No instance state
    /// is kept between calls; PageSize is the only shared value read.
    /// </summary>
    public class D9PhoneMiniProgram : PhoneBaseClass
    {
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class MdD9User : PubInterModel
        {
            /// <summary>
            /// Search keyword. It is wrapped in % and matched against both the user's name and the
            /// user's code.
            /// </summary>
            public string UserCode { get; set; }
            /// <summary>
            /// One-based page number sent as text. It goes through int.Parse, so an empty or
            /// non-numeric value throws.
            /// </summary>
            public string CountNub { get; set; }
        }

        /// <summary>
        /// Lists the users the caller holds a right over. A row counts when MdD9_UserRight has the
        /// caller in LoginID and the listed user in RightID, and the user is neither deleted nor
        /// stopped. This method has no try/catch, so a parse or query exception reaches the caller
        /// instead of becoming a "0" result.
        /// </summary>
        public HttpResponseMessage GetMdD9User(object jsonData)
        {
            MdD9User data = Newtonsoft.Json.JsonConvert.DeserializeObject<MdD9User>(jsonData.ToString().Trim());
            string message = string.Empty;
            string result = "0";
            DataTable resTable = new DataTable();
            // A null UserCode concatenates as an empty string, which gives the pattern "%%". That
            // pattern matches every non-null name or code, so omitting the keyword returns all
            // permitted users.
            SqlParameter[] parameters =
            {
                new SqlParameter("@LoginID",data.LoginID),
                new SqlParameter("@searchStr", "%" + data.UserCode + "%"),
            };
            StringBuilder sql = new StringBuilder();
            // The text has no format placeholders or braces, so AppendFormat copies it unchanged.
            sql.AppendFormat(@"SELECT  U.LoginID, U.LoginName,U.TypeID_,U.LoginCode
                                            FROM dbo.MdD9_User U
                                            INNER JOIN MdD9_UserRight UR ON UR.RightID=U.LoginID
                                            WHERE U.Deleted='0' AND U.IsStop='0' AND UR.LoginID=@LoginID AND (U.LoginName LIKE @searchStr OR U.LoginCode LIKE @searchStr )");
            // Converts the page number into a row offset. For example, CountNub "3" with a
            // PageSize of 20 gives startIndex (3-1)*20 = 40, and CountNub "1" gives 0.
            var SearchParameters = new Dictionary<string, object>()
            {
                {"isNeedPaging",true },
                {"startIndex",(int.Parse(data.CountNub)-1) * PageSize},
                {"pageLength",PageSize }
            };
            // The paging dictionary and the SQL parameters are passed separately: the helper
            // receives the offset and length, and @LoginID and @searchStr bind by name.
            resTable = SQLDBManger.getDbHelper(data.DbName).QueryTable(sql.ToString(), SearchParameters, parameters);
            // Result "1" with "SUC" means at least one row came back. Otherwise the client gets
            // "0" with an empty table.
            if (resTable.Rows.Count > 0 && resTable != null)
            {
                result = "1";
                message = "SUC";
            }
            else
            {
                result = "0";
                message = "无数据";
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resTable);
        }
        #endregion

        #region 首页接口
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class UserLimits : PubInterModel
        {
            /// <summary>
            /// Comma-separated list of LimitType values to restrict the result. Left empty, every
            /// limit of the caller is returned.
            /// </summary>
            public string Limits { get; set; }
        }

        #endregion

        /// <summary>
        /// Returns the caller's rows from MdD9_UserLimit as a JSON object text that maps each
        /// LimitType to its LimitValue, optionally limited to the requested types.
        /// </summary>
        public HttpResponseMessage GetUserLimits(object jsonData)
        {
            UserLimits data = Newtonsoft.Json.JsonConvert.DeserializeObject<UserLimits>(jsonData.ToString().Trim());
            string message = string.Empty;
            string result = "0";
            // The anonymous object's property name LoginID supplies the @LoginID placeholder in
            // the query below.
            var param = new
            {
                LoginID = data.LoginID
            };
            //查询参数
            string wStr = "";
            if (!string.IsNullOrEmpty(data.Limits))
            {
                // Single quotes in the input are doubled first, then each comma closes one literal
                // and opens the next. For example, "A,B" becomes " AND UL.LimitType IN ('A','B')
                // ".
                wStr = wStr + " AND UL.LimitType IN ('" + data.Limits.Replace("'", "''").Replace(",", "','") + "') ";
            }
            StringBuilder sql = new StringBuilder();
            // The filter is matched against UL.TypeID_, not a LoginID column, using the caller's
            // LoginID.
            sql.AppendFormat(@"SELECT UL.LimitType,UL.LimitValue
                                                FROM dbo.MdD9_UserLimit UL
                                                WHERE UL.Deleted='0' AND UL.TypeID_=@LoginID {0} ", wStr);
            DataTable resTable = SQLDBManger.getDbDapperHelper(data.DbName).QueryToDataTable(sql.ToString(), param);

            // The object text is assembled by string concatenation instead of a serializer, so
            // values are inserted exactly as their ToString produces them.
            string LimitKeys = "{";
            if (resTable.Rows.Count > 0 && resTable != null)
            {
                result = "1";
                message = "SUC";
                LimitKeys = "{";
                foreach (DataRow dr in resTable.Rows)
                {
                    // Each row adds "type":"value", with a trailing comma. For example, rows (A,1)
                    // and (B,0) give {"A":"1","B":"0", after the loop.
                    LimitKeys = LimitKeys + "\"" + dr["LimitType"]?.ToString() + "\":" + "\"" + dr["LimitValue"]?.ToString() + "\",";
                }
                // Removes the last trailing comma. This is valid only because this branch runs
                // with at least one row, so at least one comma exists.
                LimitKeys = LimitKeys.Substring(0, LimitKeys.Length - 1);
                LimitKeys += "}";
            }
            else
            {
                result = "0";
                message = "无数据";
                // With no rows, an empty string is returned rather than "{}".
                LimitKeys = "";
            }
            // The data argument here is the hand-built JSON text, not a table.
            return PublicParmBackClass.PhoneBackResult(result, message, LimitKeys);
        }
        #endregion

        #region 获取用户基本信息
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class UserWeChatList : PubInterModel
        {
            /// <summary>
            /// The WeChat identifier to look up. It is trimmed before the query and must not be
            /// null.
            /// </summary>
            public string WeChatID { get; set; }
        }

        /// <summary>
        /// 返回模型
        /// </summary>
        public class UserWeChat
        {
            /// <summary>
            /// Every property is copied from the same-named column of MdD9_UserWeChat with
            /// ToString. A database NULL therefore arrives as an empty string, and CreateTime uses
            /// the server culture's default date format.
            /// </summary>
            public string SysID { get; set; }
            public string WeChatID { get; set; }
            public string LoginID { get; set; }
            public string Mobile { get; set; }
            public string Person { get; set; }
            public string State { get; set; }
            public string CreateTime { get; set; }
            public string Comment { get; set; }

        }
        #endregion
        /// <summary>
        /// 获取用户基本信息
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回信息</returns>
        public HttpResponseMessage GetUserInfoList(object jsonData)
        {
            string result = "0";
            string message = string.Empty;
            // The result starts at "0" and is raised to "1" only when a matching row exists.
            result = "0";
            UserWeChatList hdata = Newtonsoft.Json.JsonConvert.DeserializeObject<UserWeChatList>(jsonData.ToString().Trim());
            // This object is returned in every case. When nothing matches or the query fails, all
            // its properties stay null.
            UserWeChat resList = new UserWeChat();
            DataTable dt = new DataTable();
            // Trim runs before the try block, so a missing WeChatID throws out of the method
            // instead of producing an error message.
            var param = new
            {
                WeChatID = hdata.WeChatID.Trim()
            };
            // string.Format has no arguments here, so the text is used as written. SELECT *
            // provides the columns read by name below.
            string sql = string.Format(@"SELECT * FROM MdD9_UserWeChat WHERE WeChatID=@WeChatID ");
            try
            {
                dt = SQLDBManger.getDbDapperHelper(hdata.DbName).QueryToDataTable(sql, param);
                if (dt.Rows.Count > 0)
                {
                    result = "1";
                    message = "SUC";
                    // Each matching row overwrites the same object, so when several rows share the
                    // WeChatID, the values of the last row read are returned.
                    foreach (DataRow temp in dt.Rows)
                    {
                        resList.SysID = temp["SysID"].ToString();
                        resList.WeChatID = temp["WeChatID"].ToString();
                        resList.LoginID = temp["LoginID"].ToString();
                        resList.Mobile = temp["Mobile"].ToString();
                        resList.Person = temp["Person"].ToString();
                        resList.State = temp["State"].ToString();
                        resList.CreateTime = temp["CreateTime"].ToString();
                        resList.Comment = temp["Comment"].ToString();
                    }
                }
                else
                {
                    // The result stays "0", and the client gets the not-found message with an
                    // empty model.
                    message = "未找到该用户信息";
                }
            }
            catch (Exception ex)
            {
                // Any database exception becomes result "0" with the exception text appended to
                // the message.
                message = "接口错误:" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resList);
        }
        #endregion

        #region 获取单据类型列表
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class BillTypeList : PubInterModel
        {
            /// <summary>
            /// Exact bill type to match. When present, it takes priority over Type and TypeName.
            /// </summary>
            public string BillType { get; set; }
            /// <summary>
            /// Selector code: "1" keeps rows with Type='0', "2" keeps a fixed set of bill types,
            /// and any other value adds no filter.
            /// </summary>
            public string Type { get; set; }
            /// <summary>
            /// Exact type name. It is used only when both BillType and Type are empty.
            /// </summary>
            public string TypeName { get; set; }
            public string CountNub { get; set; }
        }
        #endregion
        /// <summary>
        /// 操作用户获取单据类型列表(不该为append)
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回信息</returns>
        public HttpResponseMessage GetBillTypeList(object jsonData)
        {
            string result = "0";
            string message = string.Empty;
            BillTypeList hdata = Newtonsoft.Json.JsonConvert.DeserializeObject<BillTypeList>(jsonData.ToString().Trim());
            DataTable dt = new DataTable();
            string wStr = string.Empty;
            StringBuilder sql = new StringBuilder();

            // Only one filter ever applies, chosen in the order BillType, Type, TypeName. For
            // example, sending BillType "Sale" together with Type "2" filters on BillType alone.
            if (!string.IsNullOrEmpty(hdata.BillType))
            {
                wStr += " AND BillType=@BillType ";
            }
            else if (!string.IsNullOrEmpty(hdata.Type))
            {
                if (hdata.Type == "1")
                {
                    wStr += " AND Type='0'";
                }
                else if (hdata.Type == "2")
                {
                    // Eleven bill types are listed. These literals are fixed in code, so changing
                    // the set means editing this line.
                    wStr += " AND BillType IN('Buy','BuyBack','Sale','SaleBack','SameMove','OtherInBill','OtherOutBill','CollectionBill','PayBill','MoneyBill','CashBill')";
                }
            }
            else if (!string.IsNullOrEmpty(hdata.TypeName))
            {
                wStr += " AND TypeName=@TypeName ";
            }
            // Both values are always supplied. The SQL text refers to @BillType or @TypeName only
            // when the matching branch above added it.
            var param = new
            {
                BillType = hdata.BillType,
                TypeName = hdata.TypeName
            };
            try
            {
                // The base condition Deleted='0' always applies, with the chosen filter appended
                // after it.
                sql.Append(" SELECT BillHead,BillName,BillType,TypeName FROM dbo.MdD9_BillName WHERE Deleted='0' " + wStr);
                dt = SQLDBManger.getDbDapperHelper(hdata.DbName).QueryToDataTable(sql.ToString(), param);
                // An empty table leaves result "0" and sets a message reporting that the table
                // holds no data.
                if (dt.Rows.Count > 0 && dt != null)
                {
                    result = "1";
                    message = "SUC";
                }
                else
                {
                    message = "数据表无数据";
                }
            }
            catch (Exception ex)
            {
                message = "接口有误：" + ex.Message.ToString();
            }
            // dt is returned even on failure, in which case it is the empty table created at the
            // start.
            return PublicParmBackClass.PhoneBackResult(result, message, dt);
        }
        #endregion 

        #region 进销存报表相关
        #region 产品资料
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class PtypeListObject : PubInterModel
        {
            public string BeginDate { get; set; }
            public string EndDate { get; set; }
            public string CountNub { get; set; }
            /// <summary>
            /// SortParam is a column name of the flattened result. It is accepted only if it
            /// consists of letters, digits, underscores and dots, because it is concatenated into
            /// ORDER BY.
            /// </summary>
            public string HasZero { get; set; }
            public string SortParam { get; set; }
            /// <summary>
            /// "0" (the default) adds DESC. Any other value leaves the ORDER BY ascending.
            /// </summary>
            public string SortType { get; set; } = "0";
            /// <summary>
            /// Category path or goods id whose children are listed.
            /// </summary>
            public string Parid { get; set; }
            /// <summary>
            /// The keyword switch. Only when it is non-blank does the search clause apply, and it
            /// then also supplies the UserCode pattern.
            /// </summary>
            public string UserCode { get; set; }
            /// <summary>
            /// FullName, PY, Stand and Type each feed their own LIKE pattern. A field left null
            /// becomes "%%", which matches every non-null value in its column.
            /// </summary>
            public string FullName { get; set; }
            public string PY { get; set; }
            public string Stand { get; set; }
            public string Type { get; set; }
        }
        #endregion
        /// <summary>
        /// 查看产品资料列表
        /// </summary>
        /// <param name="jsonData">返回信息</param>
        /// <returns>返回数据可返回查询错误信息</returns>
        public HttpResponseMessage GetPtypeList(object jsonData)
        {
            PtypeListObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<PtypeListObject>(jsonData.ToString().Trim());
            string wStr = string.Empty;
            string message = string.Empty;
            string result = string.Empty;
            string ws = string.Empty;
            StringBuilder sql = new StringBuilder();
            DataTable resTable = new DataTable();
            //查询参数
            if (!string.IsNullOrEmpty(data.SortParam) && Regex.IsMatch(data.SortParam, @"^[A-Za-z0-9_\.]+$"))
            {
                // The regex check above keeps anything but an identifier-like name out of the SQL.
                // For example, SortParam "UserCode" with SortType "0" gives " ORDER BY UserCode
                // DESC ".
                wStr = " ORDER BY " + data.SortParam;
                if (data.SortType.Equals("0"))
                {
                    wStr += " DESC ";
                }

            }
            if (!string.IsNullOrEmpty(data.Parid))
            {
                // Matches rows whose parent is Parid, meaning sub-categories and goods filed under
                // it, plus a goods row whose own id equals Parid. Sonnum='0' is what separates
                // goods from categories.
                ws += " AND (a.ParID=@Parid OR (a.TypeId=@Parid AND a.Sonnum='0')) ";
            }

            if (!string.IsNullOrEmpty(data.UserCode?.Trim()))
            {
                // Restricts the search to goods rows (Sonnum 0). The five LIKE tests are ORed, so
                // a single match in any column keeps the row.
                ws += " AND a.Sonnum='0' AND ( a.NamePy LIKE @PY OR  a.UserCode LIKE @UserCode OR a.FullName LIKE @FullName OR a.Standard LIKE @Stand OR a.Type LIKE @Type ) ";
            }
            // Every parameter is always created, including those the final SQL text does not
            // reference.
            SqlParameter[] parameters =
            {
                new SqlParameter("@Parid",data.Parid),
                new SqlParameter("@PY", "%" + data.PY + "%"),
                new SqlParameter("@UserCode", "%" + data.UserCode + "%"),
                new SqlParameter("@FullName", "%" + data.FullName + "%"),
                new SqlParameter("@Stand","%"+data.Stand+"%"),
                new SqlParameter("@Type", "%" + data.Type + "%")
            };
            sql.Clear();
            sql.Append(" SELECT * FROM ( ");
            sql.Append(" SELECT CAST(BDGT.Path AS VARCHAR(50)) AS TypeID, ");
            // Category Paths are chains of five-character segments, and the parent is the path
            // minus its last segment. For example, '0000100003' has parent '00001', and a
            // five-character top-level path gets the parent '00000'.
            sql.Append(" CASE WHEN LEN(BDGT.Path)=5 THEN '00000' ELSE LEFT(BDGT.Path,LEN(BDGT.Path)-5) END AS ParID, ");
            // Category rows get Sonnum 99 and blank pinyin, spec and model, so the keyword search
            // (Sonnum='0') never returns them.
            sql.Append(" Lvl AS Leveal, 99 AS Sonnum,TypeCode AS UserCode,TypeName AS FullName,'' AS NamePy,'' AS [Standard],'' AS [Type] ");
            sql.Append(" FROM BD_Goods_Type BDGT ");
            // The goods type with id 1 is left out of the tree, and only rows with Stt=1 are kept.
            sql.Append(" WHERE GoodsTypeID<>1 AND BDGT.Stt=1 ");
            sql.Append(" UNION ALL ");
            // A goods row's TypeID is its GoodsID as text, and its parent is its type's Path.
            // Goods without a type fall under '00000' at level 1.
            sql.Append(" SELECT CAST(GoodsID AS VARCHAR(50)) AS TypeID,ISNULL(BDGT.Path,'00000') AS ParID,ISNULL(BDGT.Lvl,0)+1 AS Leveal, ");
            sql.Append(" 0 AS Sonnum,GoodsNo AS UserCode,GoodsName AS FullName,Spell AS NamePy,Spec AS [Standard],Model AS [Type] ");
            sql.Append(" FROM BD_Goods BDG ");
            sql.Append(" LEFT JOIN BD_Goods_Type BDGT ON BDGT.GoodsTypeID=BDG.GoodsTypeID ");
            sql.Append(" WHERE BDG.Del=0 AND BDG.Stt=1 ");
            // The filters come before the ORDER BY, so the sort clause always ends the statement.
            sql.Append(" )a WHERE 1=1 " + ws + wStr);
            try
            {
                var SearchParameters = new Dictionary<string, object>()
                {
                    {"isNeedPaging",true },
                    {"startIndex",(int.Parse(data.CountNub)-1) * PageSize},
                    {"pageLength",PageSize }
                };

                resTable = SQLDBManger.getDbHelper(data.DbName).QueryTable(sql.ToString(), SearchParameters, parameters);
                if (resTable.Rows.Count > 0 && resTable != null)
                {
                    result = "1";
                    message = "SUC";
                }
                else
                {
                    // An empty page also returns "0", so a client paging forward sees "0" once it
                    // passes the last row.
                    result = "0";
                    message = "无数据";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resTable);
        }

        #endregion

        #region 产品详细信息
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class GetPTypeDetailInfoObject : PubInterModel
        {
            /// <summary>
            /// Goods id as text, the same value the product list returns in its TypeID column.
            /// </summary>
            public string PTypeID { get; set; }
        }
        #endregion
        /// <summary>
        /// 查看单个产品详细信息
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回数据</returns>
        public HttpResponseMessage GetPTypeDetailInfo(object jsonData)
        {
            GetPTypeDetailInfoObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetPTypeDetailInfoObject>(jsonData.ToString().Trim());
            // Filled only when the goods row is found. Otherwise an empty dictionary is returned.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            string result = string.Empty;
            string message = string.Empty;
            // PTypeID and LoginID are bound by name and used in both the static SQL and the
            // dynamic price query built below.
            var param = new
            {
                PTypeID = data.PTypeID,
                LoginID = data.LoginID
            };
            StringBuilder sb = new StringBuilder();
            DataSet ds = new DataSet();
            #region  SQL语句
            // One batch returns four result sets in a fixed order: basic info, units, prices and
            // stock. The code after the query reads them by index 0 to 3, so their order must not
            // change.
            sb.Append(" SELECT * INTO #PType FROM( ");

            // Rebuilds the same category-plus-goods tree as GetPtypeList into #PType. Most columns
            // are constant placeholders, and only a few are read by the next SELECT.
            sb.Append(" SELECT CAST(BDGT.Path AS VARCHAR(50)) AS TypeID, ");
            sb.Append(" CASE WHEN LEN(BDGT.Path)=5 THEN '00000' ELSE ");
            sb.Append(" LEFT(BDGT.Path,LEN(BDGT.Path)-5) END AS ParID, ");
            sb.Append(" Lvl AS Leveal, 99 AS Sonnum,99 AS Soncount, ");
            sb.Append(" TypeCode AS UserCode,'' AS BarCode,TypeName AS FullName,'' AS [Standard],'' AS [Type],'' AS Area,'' AS NamePy, ");
            sb.Append(" '' AS Unit1,0 AS UseLifeDay,'' as PerMitNo,'' as ColorIdList,'' AS SizeIdList,0 AS Preprice1,0 AS Preprice2, ");
            sb.Append(" 0 AS Preprice3,0 AS RetailPrice,0 AS BuyPrice,0 AS MinSalePrice,'' AS Comment,0 AS ROWINDEX,'' AS IssueDate, ");
            sb.Append(" 0 AS XiWaMaxNumber,'' AS Vendor,'' AS HaveStandard,'' AS NoStandard,'' AS SizeGroupid,'' AS ColorGroupid,'' AS BTypeID_,'' AS BarPlan,0 as StrictSerial,0 as Deleted ");
            sb.Append(" FROM BD_Goods_Type BDGT ");
            sb.Append(" WHERE GoodsTypeID<>1 AND BDGT.Stt=1 ");

            sb.Append(" UNION ALL ");
            sb.Append(" SELECT CAST(GoodsID AS VARCHAR(50)) AS TypeID,ISNULL(BDGT.Path,'00000') AS ParID,ISNULL(BDGT.Lvl,0)+1 AS Leveal, ");
            sb.Append(" 0 AS Sonnum,0 AS Soncount,GoodsNo AS UserCode,'' AS BarCode,GoodsName AS FullName,Spec AS [Standard],Model AS [Type], ");
            sb.Append(" Place AS Area,Spell AS NamePy,'' AS Unit1,ValidDays AS UseLifeDay,'' as PerMitNo,'' as ColorIdList,'' AS SizeIdList,0 AS Preprice1, ");
            sb.Append(" 0 AS Preprice2,0 AS Preprice3,0 AS RetailPrice,0 AS BuyPrice,0 AS MinSalePrice,Remark AS Comment,0 AS ROWINDEX, ");
            sb.Append(" '' AS IssueDate,0 AS XiWaMaxNumber,'' AS Vendor,'' AS HaveStandard,'' AS NoStandard,'' AS SizeGroupid, ");
            sb.Append(" '' AS ColorGroupid,'' AS BTypeID_,'' AS BarPlan,0 as StrictSerial,BDG.Del AS  Deleted ");
            sb.Append(" FROM BD_Goods BDG ");
            sb.Append(" LEFT JOIN BD_Goods_Type BDGT ON BDGT.GoodsTypeID=BDG.GoodsTypeID ");
            sb.Append(" WHERE 1=1 AND BDG.Del=0 AND BDG.Stt=1 ");

            sb.Append(" )PType ");
            sb.Append("  " + "\r\n");
            // First result set: the matching row with one barcode and unit per goods. Because MIN
            // is taken per column, Unit and BarCode may come from different price rows.
            sb.Append(" SELECT p.typeid,p.UserCode AS PTypeCode,p.FullName AS PTypeName,ISNULL(pu.BarCode,'')AS BarCode ,Namepy,Standard,Type,Area,ISNULL(pu.Unit,'') AS BaseUnit, ");
            sb.Append(" UseLifeDay,'' AS PerMitNo,'' AS Vendor,p.Comment ");
            sb.Append(" FROM #PType p ");
            sb.Append(" LEFT JOIN  ");
            sb.Append(" ( ");
            sb.Append(" SELECT GoodsID,MIN(UnitId)AS UnitId,MIN(Unit)AS Unit,MIN(BarCode)AS BarCode FROM dbo.[BD_Goods_Price] GROUP BY GoodsID ");
            sb.Append(" )pu ON pu.GoodsID=p.typeId ");
            sb.Append(" WHERE p.typeId=@PTypeID ");
            // The temp tables are dropped inside the same batch once read, so the names are free
            // again the next time the batch runs on a pooled connection.
            sb.Append(" DROP TABLE #PType ");
            sb.Append("  " + "\r\n");
            // Second result set: every unit priced for the goods, with its conversion rate.
            // IsBaseUnit is NULL when MdD9_PTypeUnits has no matching row.
            sb.Append(" SELECT UnitId AS UnitNum,Unit AS UnitName,Convfactor AS UnitRate,MP.IsDefault AS IsBaseUnit FROM dbo.[BD_Goods_Price] BGP ");
            sb.Append(" LEFT JOIN [MdD9_PTypeUnits] MP ON BGP.GoodsID = MP.PTypeID_ AND BGP.UnitId = MP.UnitNum WHERE BGP.GoodsID=@PTypeID ");
            sb.Append("  " + "\r\n");
            //--价格历史记录
            sb.Append(" DECLARE @count INT,@i INT,@sql VARCHAR(8000),@priceName VARCHAR(200),@FullName VARCHAR(200),@Num VARCHAR(200),@PriceTypeID VARCHAR(200),@PriceType VARCHAR(200) ");
            sb.Append(" SET @sql='' SET @i=1  " + "\r\n");
            // Numbers the price types 1..n in Num order with IDENTITY so the loop can fetch them
            // one at a time. RetailPrice is excluded.
            sb.Append(" SELECT IDENTITY(int,1,1) as Nid,PriceName,FullName,PriceTypeID,PriceType INTO #T FROM dbo.MdD9_PriceType WHERE PriceName NOT IN('RetailPrice') ORDER BY Num ");
            sb.Append(" SELECT @count=COUNT(*) FROM #T ");
            // For each price type it appends one SELECT that reads the column named by PriceName
            // as Price. For example, with three types, @sql becomes S1 union all S2 union all S3.
            sb.Append(" WHILE(@i<=@count) ");
            sb.Append(" BEGIN ");
            // Names, ids and types are wrapped in doubled quotes so they land in the generated
            // text as string literals, while priceName stays bare because it is used as a column
            // name.
            sb.Append("     SELECT @Num=Nid,@priceName=priceName,@FullName=''''+fullName+'''',@PriceTypeID=''''+PriceTypeID+'''',@PriceType=''''+PriceType+'''' FROM #T WHERE Nid=@i ");
            sb.Append("     set @sql+=' SELECT '+@Num+' as UnitNum,'+@PriceTypeID+' as PriceTypeID ,'+@PriceType+' as PriceType,'+@FullName+' as PriceName,'+@FullName+' as FullName, ");
            // The goods id is embedded in the generated text with its quotes doubled, and only the
            // unit flagged IsDefault=1 is priced.
            sb.Append("             '''' AS isDiscount,'+@priceName+' as Price,'''' as Comment FROM BD_Goods_Price BGP LEFT JOIN [MdD9_PTypeUnits] MP ON BGP.GoodsID = MP.PTypeID_ AND BGP.UnitId = MP.UnitNum  WHERE BGP.GoodsID='''+REPLACE(@ptypeId,'''','''''')+''' and MP.IsDefault=1' ");
            // ' union all ' goes between statements, so none follows the last one.
            sb.Append("     IF(@i<>@count) ");
            sb.Append("     BEGIN set @sql+=' union all ' end   ");
            sb.Append("     SET @i=@i+1 ");
            sb.Append(" END  ");
            // Runs the assembled union and keeps only the price types the caller has a row for in
            // MdD9_UserPriceLimit, removing duplicates and ordering by UnitNum.
            sb.Append(" EXEC('SELECT distinct p.* FROM ('+@sql+') p INNER JOIN MdD9_UserPriceLimit upit ON upit.PriceType = p.PriceType  AND upit.loginid='''+REPLACE(@loginId,'''','''''')+''' order by UnitNum')  ");
            sb.Append(" DROP TABLE #T  ");
            sb.Append("  " + "\r\n");
            //--库存信息
            sb.Append(" SELECT * INTO #Stock FROM( ");
            sb.Append(" SELECT '00001' as STypeID,CAST(BD.Path AS VARCHAR(50)) AS TypeID,CASE WHEN LEN(BD.Path)=5 THEN '00000' ELSE ");
            sb.Append(" LEFT(BD.Path,LEN(BD.Path)-5) END AS ParID,Lvl AS Leveal, 99 AS Sonnum,99 AS Soncount, ");
            sb.Append(" BD.TypeCode as UserCode,BD.TypeName as FullName,'' AS NamePy,'' AS Comment,0 AS XiWaMaxNumber,0 AS RowIndex ");
            sb.Append(" FROM BD_Whs_Type BD ");
            sb.Append(" WHERE bd.stt=1 ");
            sb.Append(" AND BD.WhsTypeID<>1 ");
            sb.Append(" UNION ALL ");
            sb.Append(" SELECT  '00001' as STypeID,CAST(BW.WhsID AS VARCHAR(50)) AS TypeID,CASE WHEN ISNULL(BD.Path,'00000')='' THEN '00000' ELSE ISNULL(BD.Path,'00000') END AS ParID, ");
            sb.Append(" ISNULL(BD.Lvl,0)+1 AS Leveal,0 AS Sonnum,0 AS Soncount,BW.WhsNO AS UserCode,BW.WhsName AS FullName, ");
            sb.Append(" BW.Spell AS NamePy,BW.Remark AS Comment,0 AS XiWaMaxNumber,0 AS RowIndex ");
            sb.Append(" FROM BD_Whs BW ");
            sb.Append(" LEFT JOIN BD_Whs_Type BD ON BD.WhsTypeID=BW.WhsTypeID ");
            sb.Append(" WHERE bw.Stt=1 ");
            sb.Append(" )Stock ");
            sb.Append("  " + "\r\n");
            // Fourth result set: the total stock of this goods per warehouse, labeled with the
            // default unit name.
            sb.Append(" SELECT s.TypeID,s.UserCode AS KTypeCode,s.FullName AS KTypeName,ISNULL(pu.FullName,'') BaseUnit,SUM(ISNULL(gs.Qty,0)) AS BaseQty  ");
            sb.Append(" FROM #Stock s  ");
            sb.Append(" LEFT JOIN PD_GoodsStock gs ON gs.WhsID=s.typeid ");
            sb.Append(" LEFT JOIN  ");
            sb.Append(" ( ");
            sb.Append(" SELECT BGP.GoodsID,Unit FullName,MP.IsDefault FROM [BD_Goods_Price] BGP  ");
            sb.Append(" LEFT JOIN [MdD9_PTypeUnits] MP ON BGP.GoodsID = MP.PTypeID_ AND BGP.UnitId = MP.UnitNum ");
            sb.Append(" )pu ON pu.GoodsID = gs.GoodsID AND pu.IsDefault='1' ");
            // The WHERE on gs.GoodsID drops rows with no stock record, so only warehouses that
            // hold a PD_GoodsStock row for the goods appear, even though the joins are LEFT.
            sb.Append(" WHERE 1=1 AND gs.GoodsID=@PTypeID ");
            sb.Append(" GROUP BY s.typeId,s.UserCode,s.FullName,pu.FullName ");
            sb.Append("  " + "\r\n");
            sb.Append(" DROP TABLE #Stock ");
            #endregion
            try
            {
                ds = SQLDBManger.getDbDapperHelper(data.DbName).QueryToDataSet(sb.ToString(), param);
                // Success depends on the basic-info table alone. Units, prices or stock may be
                // empty while the result is still "1".
                if (ds.Tables[0].Rows.Count > 0)
                {
                    result = "1";
                    message = "SUC";
                    // The dictionary keys are the names clients read. Each maps to one result set
                    // in batch order.
                    dic.Add("BaseInfo", ds.Tables[0]);//基本信息
                    dic.Add("UnitList", ds.Tables[1]);//单位列表
                    dic.Add("PriceList", ds.Tables[2]);//价格列表
                    dic.Add("StockArea", ds.Tables[3]);//库存信息
                }
                else
                {
                    result = "0";
                    message = "无数据";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, dic);
        }
        #endregion

        #region 库存列表
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class StockListObject : PubInterModel
        {
            public string BeginDate { get; set; }
            public string EndDate { get; set; }
            public string CountNub { get; set; }
            /// <summary>
            /// SortParam and SortType follow the same whitelist and DESC rules as in the product
            /// list.
            /// </summary>
            public string HasZero { get; set; }
            public string SortParam { get; set; }
            public string SortType { get; set; } = "0";
            /// <summary>
            /// Warehouse category path or warehouse id to list under.
            /// </summary>
            public string ParId { get; set; }
            /// <summary>
            /// Keyword matched by a single pattern against pinyin, code and name.
            /// </summary>
            public string UserCode { get; set; }
        }
        /// <summary>
        /// 获取库存列表
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回数据</returns>
        public HttpResponseMessage GetStockList(object jsonData)
        {
            StockListObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<StockListObject>(jsonData.ToString().Trim());
            string wStr = string.Empty;
            string message = string.Empty;
            string result = string.Empty;
            string ws = string.Empty;
            StringBuilder sql = new StringBuilder();
            DataTable resTable = new DataTable();
            //查询参数
            if (!string.IsNullOrEmpty(data.SortParam) && Regex.IsMatch(data.SortParam, @"^[A-Za-z0-9_\.]+$"))
            {
                wStr = " ORDER BY " + data.SortParam;
                if (data.SortType.Equals("0"))
                {
                    wStr += " DESC ";
                }
            }

            if (!string.IsNullOrEmpty(data.ParId))//如果传就传上级编号
            {
                // Keeps the direct children of ParId, plus the warehouse row whose own id equals
                // ParId.
                ws = "AND (a.ParID=@ParID OR (a.TypeID=@ParID AND a.Sonnum='0'))";
            }
            if (!string.IsNullOrEmpty(data.UserCode))//如果传的是编号则根据编号搜索
            {
                // Only warehouse rows (Sonnum 0) are searched, and one @Searchstr value is used
                // for all three columns.
                ws += "AND a.Sonnum='0' AND (a.NamePy LIKE @Searchstr OR a.UserCode LIKE @Searchstr OR a.FullName LIKE @Searchstr )";
            }

            SqlParameter[] parameters =
            {
                new SqlParameter("@ParID",data.ParId),
                new SqlParameter("@Searchstr","%"+data.UserCode+"%")
            };

            #region SQL语句
            sql.Append(" SELECT * FROM ( ");
            // Warehouse categories use the same five-character path scheme as goods types. For
            // example, '0000200001' has parent '00002'.
            sql.Append(" SELECT CAST(BD.Path AS VARCHAR(50)) AS TypeID,CASE WHEN LEN(BD.Path)=5 THEN '00000' ELSE ");
            sql.Append(" LEFT(BD.Path,LEN(BD.Path)-5) END AS ParID,Lvl AS Leveal, 99 AS Sonnum, ");
            sql.Append(" BD.TypeCode as UserCode,BD.TypeName as FullName,'' AS NamePy ");
            sql.Append(" FROM BD_Whs_Type BD ");
            sql.Append(" WHERE bd.stt=1 ");
            sql.Append(" AND BD.WhsTypeID<>1 ");
            sql.Append(" UNION ALL ");
            // A warehouse whose category Path is NULL or empty is placed under '00000'.
            sql.Append(" SELECT  CAST(BW.WhsID AS VARCHAR(50)) AS TypeID,CASE WHEN ISNULL(BD.Path,'00000')='' THEN '00000' ELSE ISNULL(BD.Path,'00000') END AS ParID, ");
            sql.Append(" ISNULL(BD.Lvl,0)+1 AS Leveal,0 AS Sonnum,BW.WhsNO AS UserCode,BW.WhsName AS FullName,BW.Spell AS NamePy ");
            sql.Append(" FROM BD_Whs BW ");
            sql.Append(" LEFT JOIN BD_Whs_Type BD ON BD.WhsTypeID=BW.WhsTypeID ");
            // Warehouses are filtered on Stt=1 only. Categories also exclude WhsTypeID 1.
            sql.Append(" WHERE bw.Stt=1 ");
            sql.Append(" ) a WHERE 1=1 " + ws + wStr);
            #endregion

            try
            {
                var SearchParameters = new Dictionary<string, object>()
                {
                    {"isNeedPaging",true },
                    {"startIndex",(int.Parse(data.CountNub)-1) * PageSize},
                    {"pageLength",PageSize }
                };
                resTable = SQLDBManger.getDbHelper(data.DbName).QueryTable(sql.ToString(), SearchParameters, parameters);
                if (resTable.Rows.Count > 0)
                {
                    result = "1";
                    message = "SUC";
                }
                else
                {
                    result = "0";
                    message = "无数据";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resTable);
        }
        #endregion
        #endregion
        #region 往来单位
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class BtypeListObject : PubInterModel
        {
            public string BeginDate { get; set; }
            public string EndDate { get; set; }
            public string CountNub { get; set; }
            public string HasZero { get; set; }
            public string SortParam { get; set; }
            /// <summary>
            /// "0" sorts descending. Any other value leaves the ORDER BY ascending.
            /// </summary>
            public string SortType { get; set; } = "0";
            public string ParId { get; set; }
            /// <summary>
            /// The keyword switch. When non-blank, it enables the search clause and supplies the
            /// code pattern.
            /// </summary>
            public string UserCode { get; set; }
            /// <summary>
            /// FullName, Tel and Py each give their own pattern. A null field becomes "%%", which
            /// matches any non-null value.
            /// </summary>
            public string FullName { get; set; }
            public string Tel { get; set; }
            public string Py { get; set; }


        }
        /// <summary>
        /// 获取往来对象列表
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回结果</returns>
        public HttpResponseMessage GetBtypeList(object jsonData)
        {
            BtypeListObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<BtypeListObject>(jsonData.ToString().Trim());
            string wStr = string.Empty;
            string message = string.Empty;
            string result = string.Empty;
            string ws = string.Empty;
            StringBuilder sql = new StringBuilder();
            DataTable resTable = new DataTable();
            //查询参数
            if (!string.IsNullOrEmpty(data.SortParam) && Regex.IsMatch(data.SortParam, @"^[A-Za-z0-9_\.]+$"))
            {
                wStr = " ORDER BY " + data.SortParam;
                if (data.SortType.Equals("0"))
                {
                    wStr += " DESC ";
                }
            }

            if (!string.IsNullOrEmpty(data.ParId))//如果传父级编号，则根据父级编号查询
            {
                // Lists the business units and sub-categories directly under ParId, plus a
                // business unit whose own id equals ParId.
                ws = "AND (a.ParID=@ParID OR (a.TypeID=@ParID AND a.Sonnum='0'))";
            }
            if (!string.IsNullOrEmpty(data.UserCode?.Trim()))//如果传关键字。则模糊搜索
            {
                // Searches only business units (Sonnum 0), ORing four column tests.
                ws += " AND a.Sonnum='0' AND ( a.NamePy LIKE @Py OR  a.UserCode LIKE @UserCode OR a.FullName LIKE @FullName OR a.Tel LIKE @Tel  ) ";
            }
            SqlParameter[] parameters =
            {
                new SqlParameter("@ParID",data.ParId),
                new SqlParameter("@FullName","%"+data.FullName+"%"),
                new SqlParameter("@Py","%"+data.Py+"%"),
                new SqlParameter("@Tel","%"+data.Tel+"%"),
                new SqlParameter("@UserCode","%"+data.UserCode+"%")
            };

            #region SQL语句
            sql.Append(" SELECT * FROM( ");
            // Category rows carry blank contact columns so the union lines up with the
            // business-unit branch.
            sql.Append(" SELECT CAST(BBT.Path AS VARCHAR(50)) AS TypeID, ");
            sql.Append(" CASE WHEN LEN(BBT.Path)=5 THEN '00000' ELSE ");
            sql.Append(" LEFT(BBT.Path,LEN(BBT.Path)-5) END AS ParID,Lvl AS Leveal, 99 AS Sonnum, ");
            sql.Append(" TypeCode AS UserCode,TypeName AS FullName,'' AS Person,'' AS Tel, ");
            sql.Append(" '' AS Email,'' AS NamePy,'' AS Address ");
            sql.Append(" FROM BD_Btype_Type BBT ");
            sql.Append(" WHERE BBT.BtypeTypeID<>1  AND bbt.stt=1 ");
            sql.Append(" UNION ALL ");
            sql.Append(" SELECT CAST(BB.BTypeID AS VARCHAR(50)) AS TypeID,ISNULL(BBT.Path,'00000') AS ParID, ");
            sql.Append(" ISNULL(BBT.Lvl,0)+1 AS Leveal,0 AS Sonnum,BB.BTypeCode AS UserCode,BB.BTypeName AS FullName, ");
            // LinkMan is published as Person and MTel as Tel, so the Tel search checks the mobile
            // number field.
            sql.Append(" BB.LinkMan AS Person,BB.MTel AS Tel,Email,BB.Spell AS NamePy,bb.Adress AS Address ");
            sql.Append(" FROM BD_Btype BB ");
            sql.Append(" LEFT JOIN BD_Btype_Type BBT ON BBT.BtypeTypeID=BB.BtypeTypeID ");
            sql.Append(" WHERE bb.stt=1 ");
            sql.Append(" ) a WHERE 1=1 " + ws + wStr);
            #endregion
            try
            {
                var SearchParameters = new Dictionary<string, object>()
                {
                    {"isNeedPaging",true },
                    {"startIndex",(int.Parse(data.CountNub)-1) * PageSize},
                    {"pageLength",PageSize }
                };
                resTable = SQLDBManger.getDbHelper(data.DbName).QueryTable(sql.ToString(), SearchParameters, parameters);
                if (resTable.Rows.Count > 0)
                {
                    result = "1";
                    message = "SUC";
                }
                else
                {
                    result = "0";
                    message = "无数据";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resTable);
        }
        #endregion
        #region 往来单位详情
        #region 传参模型
        /// <summary>
        /// 传参模型
        /// </summary>
        public class GetBTypeDetailInfoObject : PubInterModel
        {
            /// <summary>
            /// Business unit id as text, as listed in GetBtypeList's TypeID.
            /// </summary>
            public string BTypeID { get; set; }
        }
        /// <summary>
        /// 查看往来单位详细信息
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回数据</returns>
        public HttpResponseMessage GetBTypeDetailInfo(object jsonData)
        {
            GetBTypeDetailInfoObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetBTypeDetailInfoObject>(jsonData.ToString().Trim());
            string result = string.Empty;
            string message = string.Empty;
            StringBuilder sql = new StringBuilder();
            DataTable resTable = new DataTable();
            var param = new
            {
                BTypeID = data.BTypeID
            };
            #region SQL解释
            // The outer SELECT takes ARTotal and APTotal from the summed receivables/payables
            // join, cast to float, instead of the zero placeholders inside the union.
            sql.Append(" select usercode AS BTypeCode,fullname AS BTypeName,Address,PostCode,Tel,Fax,Person,MoPhone,Email,TaxNumber, BankName,BankAccount,CAST(b.ARTotal AS float) ARTotal,CAST(b.APTotal as float) APTotal,ARCredit,ArApDate,Comment from ( ");
            sql.Append(" SELECT CAST(BBT.Path AS VARCHAR(50)) AS TypeID, ");
            sql.Append(" CASE WHEN LEN(BBT.Path)=5 THEN '00000' ELSE LEFT(BBT.Path,LEN(BBT.Path)-5) END AS ParID,Lvl AS Leveal, 99 AS Sonnum,99 AS Soncount, ");
            sql.Append(" TypeCode AS UserCode,TypeName AS FullName,'' AS Area,'' AS Tel,'' as Tel2,'' as Tel3,'' AS Person,'' as PersonTel,'' AS MoPhone, ");
            sql.Append(" '' AS PostCode,'' AS TaxNumber,'' AS BankAccount,'' AS BankName,'' AS Fax,'' AS Email,'' AS NamePy,'' AS PriceType, '' AS Comment, ");
            // ZT is 2 for path '00001', 1 for path '00002', and 0 otherwise. The same rule is
            // applied to the category and business-unit branches.
            sql.Append(" 0 AS ROWINDEX,0 AS ARTotal,0 AS APTotal,'' AS ArApDate,0 as IsClient,'' AS Address,CASE WHEN BBT.Path='00001' THEN 2 WHEN BBT.Path='00002' THEN 1 ELSE 0 END AS ZT,0 AS XiWaMaxNumber,'' ETypeID,0 ARCredit ");
            sql.Append(" FROM BD_Btype_Type BBT ");
            sql.Append(" WHERE BBT.BtypeTypeID<>1  AND bbt.stt=1 ");
            sql.Append(" UNION ALL ");
            // The alias TypeID_ here has no effect. A UNION takes its column names from its first
            // branch, so this column is still read as TypeID.
            sql.Append(" SELECT  CAST(BB.BTypeID AS VARCHAR(50)) AS TypeID_,ISNULL(BBT.Path,'00000') AS ParID, ");
            sql.Append(" ISNULL(BBT.Lvl,0)+1 AS Leveal,0 AS Sonnum,0 AS Soncount,BB.BTypeCode AS UserCode,BB.BTypeName AS FullName, ");
            sql.Append(" ISNULL(BA.AreaName,'') AS Area,Tel,'' as Tel2,'' as Tel3,BB.LinkMan AS Person,'' as PersonTel,BB.MTel AS MoPhone, ");
            sql.Append(" '' AS PostCode,BB.TaxNo AS TaxNumber,BB.BankAcntNo AS BankAccount,BB.Bank AS BankName,'' AS Fax,Email,BB.Spell AS NamePy, ");
            sql.Append(" ISNULL(BPN.ColName,'') AS PriceType,ISNULL(BB.Remark,'') AS Comment,0 AS ROWINDEX,0 AS ARTotal,0 AS APTotal,'' AS ArApDate,0 AS IsClient, ");
            sql.Append(" bb.Adress AS Address,CASE WHEN ISNULL(BBT.Path,'')='00001' THEN 2 WHEN ISNULL(BBT.Path,'')='00002' THEN 1 ELSE 0 END AS ZT,0 AS XiWaMaxNumber,'' ETypeID,0 ARCredit ");
            sql.Append(" FROM BD_Btype BB ");
            sql.Append(" LEFT JOIN BD_Btype_Type BBT ON BBT.BtypeTypeID=BB.BtypeTypeID ");
            sql.Append(" LEFT JOIN dbo.BD_Area BA ON BA.AreaID=BB.AreaID ");
            // The price level name comes from BD_PriceName through PriceLvl, and it is blank when
            // there is no match.
            sql.Append(" LEFT JOIN BD_PriceName BPN ON BPN.PriceID=BB.PriceLvl ");
            sql.Append(" WHERE bb.stt=1 ");
            sql.Append(" ) a ");
            // Sums QmAP and QmAR per business unit. A unit with no BD_ARAP rows gets NULL totals
            // because of the LEFT JOIN.
            sql.Append(" LEFT JOIN(SELECT SUM(QmAP) APTotal, SUM(QmAR) ARTotal, BTypeID FROM  BD_ARAP GROUP BY BTypeID)b ON a.typeid = b.BTypeID ");
            // Picks one row by id. TypeID is text, so the bound BTypeID is compared as a string.
            sql.Append(" WHERE a.TypeID=@BTypeID ");
            #endregion SQL解释
            try
            {
                resTable = SQLDBManger.getDbDapperHelper(data.DbName).QueryToDataTable(sql.ToString(), param);
                if (resTable.Rows.Count > 0)
                {
                    result = "1";
                    message = "SUC";
                }
                else
                {
                    result = "0";
                    message = "无数据";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resTable);
        }
        #endregion
        #endregion
        #region 部门列表
        public class DepartmentListObject : PubInterModel
        {
            public string BeginDate { get; set; }
            public string EndDate { get; set; }
            public string CountNub { get; set; }
            public string HasZero { get; set; }
            public string SortParam { get; set; }
            /// <summary>
            /// "0" sorts descending, as in the other lists.
            /// </summary>
            public string SortType { get; set; } = "0";
            /// <summary>
            /// Department path whose child departments are listed. This endpoint has no keyword
            /// search.
            /// </summary>
            public string ParId { get; set; }
        }
        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回结果</returns>
        public HttpResponseMessage GetDepartmentList(object jsonData)
        {
            DepartmentListObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<DepartmentListObject>(jsonData.ToString().Trim());
            string wStr = string.Empty;
            string message = string.Empty;
            string result = string.Empty;
            string ws = string.Empty;
            StringBuilder sql = new StringBuilder();
            DataTable resTable = new DataTable();
            //查询参数
            if (!string.IsNullOrEmpty(data.SortParam) && Regex.IsMatch(data.SortParam, @"^[A-Za-z0-9_\.]+$"))
            {
                wStr = " ORDER BY " + data.SortParam;
                if (data.SortType.Equals("0"))
                {
                    wStr += " DESC ";
                }
            }

            if (!string.IsNullOrEmpty(data.ParId))//如果传父级编号，则根据父级编号查询
            {
                // The second test needs Sonnum='0', which here comes from the table's own SonNum
                // rather than a constant, so it matches only departments whose stored SonNum is 0.
                ws = "AND (a.ParID=@ParID OR (a.TypeID=@ParID AND a.Sonnum='0'))";
            }

            SqlParameter[] parameters =
            {
                new SqlParameter("@ParID",data.ParId)
            };

            #region SQL语句
            sql.Append(" SELECT * FROM( ");
            sql.Append(" SELECT CAST(BD.Path AS VARCHAR(50)) AS TypeID, ");
            sql.Append(" CASE WHEN LEN(BD.Path)=5 THEN '00000' ELSE ");
            // Departments form a single-table tree, so Sonnum is read from the data instead of
            // being fixed at 99 or 0.
            sql.Append(" LEFT(BD.Path,LEN(BD.Path)-5) END AS ParID,Lvl AS Leveal, SonNum AS Sonnum, ");
            sql.Append(" BD.DeptCode as UserCode,BD.DeptName as FullName,Spell AS NamePy ");
            sql.Append(" FROM BD_Dept BD ");
            sql.Append(" WHERE  bd.stt=1 AND BD.DeptID<>1 ");
            sql.Append(" ) a WHERE 1=1 " + ws + wStr);
            #endregion
            try
            {
                var SearchParameters = new Dictionary<string, object>()
                {
                    {"isNeedPaging",true },
                    {"startIndex",(int.Parse(data.CountNub)-1) * PageSize},
                    {"pageLength",PageSize }
                };
                resTable = SQLDBManger.getDbHelper(data.DbName).QueryTable(sql.ToString(), SearchParameters, parameters);
                if (resTable.Rows.Count > 0)
                {
                    result = "1";
                    message = "SUC";
                }
                else
                {
                    result = "0";
                    message = "无数据";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resTable);
        }
        #endregion
        #region 人员列表
        public class EmployeeListObject : PubInterModel
        {
            public string BeginDate { get; set; }
            public string EndDate { get; set; }
            public string CountNub { get; set; }
            public string HasZero { get; set; }
            public string SortParam { get; set; }
            public string SortType { get; set; } = "0";
            /// <summary>
            /// Department path to list under. Employees appear under their department's Path.
            /// </summary>
            public string ParId { get; set; }
            /// <summary>
            /// Keyword matched by a single pattern against pinyin, code and name of employees only.
            /// </summary>
            public string UserCode { get; set; }
        }
        /// <summary>
        /// 获取人员列表
        /// </summary>
        /// <param name="jsonData">参数信息</param>
        /// <returns>返回结果</returns>
        public HttpResponseMessage GetEmployeeList(object jsonData)
        {
            EmployeeListObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<EmployeeListObject>(jsonData.ToString().Trim());
            string wStr = string.Empty;
            string message = string.Empty;
            string result = string.Empty;
            string ws = string.Empty;
            StringBuilder sql = new StringBuilder();
            DataTable resTable = new DataTable();
            //查询参数
            if (!string.IsNullOrEmpty(data.SortParam) && Regex.IsMatch(data.SortParam, @"^[A-Za-z0-9_\.]+$"))
            {
                wStr = " ORDER BY " + data.SortParam;
                if (data.SortType.Equals("0"))
                {
                    wStr += " DESC ";
                }
            }
            if (!string.IsNullOrEmpty(data.ParId))//如果传父级编号，则根据父级编号查询
            {
                // Lists the departments and employees directly under ParId, plus an employee whose
                // id equals ParId.
                ws = "AND (a.ParID=@ParID OR (a.TypeID=@ParID AND a.Sonnum='0'))";
            }

            if (!string.IsNullOrEmpty(data.UserCode))//如果传关键字。则模糊搜索
            {
                ws += " AND a.Sonnum='0' AND (a.NamePy LIKE @SearchStr OR a.UserCode LIKE @SearchStr OR a.FullName LIKE @SearchStr )";
            }
            SqlParameter[] parameters =
            {
                new SqlParameter("@ParID",data.ParId),
                new SqlParameter("@SearchStr","%"+data.UserCode+"%")
            };

            #region SQL语句
            sql.Append(" SELECT * FROM( ");
            sql.Append(" SELECT CAST(BD.Path AS VARCHAR(50)) AS TypeID, ");
            sql.Append(" CASE WHEN LEN(BD.Path)=5 THEN '00000' ELSE ");
            // Department rows are given Sonnum 99 so keyword searches, which require Sonnum '0',
            // return only employees.
            sql.Append(" LEFT(BD.Path,LEN(BD.Path)-5) END AS ParID,Lvl AS Leveal, 99 AS Sonnum, ");
            sql.Append(" BD.DeptCode as UserCode,BD.DeptName as FullName,'' AS NamePy ");
            sql.Append(" FROM BD_Dept BD ");
            sql.Append(" WHERE bd.Stt=1 AND BD.DeptID<>1 ");
            sql.Append(" UNION ALL ");
            // An employee's TypeID is ElyID as text, and its parent is its department's Path.
            // Employees without a department fall under '00000'.
            sql.Append(" SELECT  CAST(BE.ElyID AS VARCHAR(50)) AS TypeID,ISNULL(BD.Path,'00000') AS ParID, ");
            sql.Append(" ISNULL(BD.Lvl,0)+1 AS Leveal,0 AS Sonnum,BE.ElyCode AS UserCode,BE.ElyName AS FullName,BE.Spell AS NamePy ");
            sql.Append(" FROM BD_Employee BE ");
            sql.Append(" LEFT JOIN BD_Dept BD ON BD.DeptID=BE.DeptId ");
            sql.Append(" WHERE be.Stt=1 ");
            sql.Append(" ) a WHERE 1=1 " + ws + wStr);
            #endregion
            try
            {
                var SearchParameters = new Dictionary<string, object>()
                {
                    {"isNeedPaging",true },
                    {"startIndex",(int.Parse(data.CountNub)-1) * PageSize},
                    {"pageLength",PageSize }
                };
                resTable = SQLDBManger.getDbHelper(data.DbName).QueryTable(sql.ToString(), SearchParameters, parameters);
                if (resTable.Rows.Count > 0)
                {
                    result = "1";
                    message = "SUC";
                }
                else
                {
                    result = "0";
                    message = "无数据";
                }
            }
            catch (Exception ex)
            {
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            return PublicParmBackClass.PhoneBackResult(result, message, resTable);
        }
        #endregion
        #endregion
        #region 报表统计
        #region 员工销售综合统计表

        /// <summary>
        /// 传参模型
        /// </summary>
        public class GetReportDaySumMaryObject : PubInterModel
        {
            /// <summary>
            /// BeginDate and EndDate are compared as text against CONVERT(..., 20)'s first ten
            /// characters, so they must be written as yyyy-mm-dd. Both ends are inclusive.
            /// </summary>
            public string BeginDate { get; set; }
            public string EndDate { get; set; }
            public string CountNub { get; set; }
        }
        /// <summary>
        /// 返回模型
        /// </summary>
        public class ReportDaySumMaryModel
        {
            public string SaleQty { get; set; }//本月销售数**
            public string SaleTotal { get; set; }//本月销售金额**
            public string BackSaleQty { get; set; }//本月退货数**
            public string BackSaleTotal { get; set; }//本月退货金额**
            public string CollectionBillTotal { get; set; }//累计收款额
            /// <summary>
            /// LoginID and LoginName stay null for a user with no bill rows in the range.
            /// </summary>
            public string LoginID { get; set; }
            public string LoginName { get; set; }
        }
        /// <summary>
        /// Builds one summary per non-deleted user for a date range: sales count and total,
        /// sale-return count and total, and collections. It joins per-bill aggregates with per-user
        /// sale payments in memory.
        /// </summary>
        public HttpResponseMessage GetReportDaySumMary(object jsonData)
        {
            GetReportDaySumMaryObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<GetReportDaySumMaryObject>(jsonData.ToString().Trim());
            // The returned list. Entries follow the order of the users query, not the bill rows.
            List<ReportDaySumMaryModel> _list = new List<ReportDaySumMaryModel>();
            ReportDaySumMaryModel summary = new ReportDaySumMaryModel();
            string result = string.Empty;
            string message = string.Empty;
            StringBuilder sql = new StringBuilder();
            StringBuilder saleCollectionSql = new StringBuilder();
            DataTable billTotals = new DataTable();
            DataTable saleCollections = new DataTable();
            DataTable users = new DataTable();
            // The two dates are shared by both bill queries through @BeginDate and @EndDate.
            var param = new
            {
                BeginDate = data.BeginDate,
                EndDate = data.EndDate,
            };
            string usersSql = string.Empty;
            // The outer query merges the three branch results per bill type and user and joins
            // MdD9_User to keep only known users. It returns at most one row per (billtype, user).
            sql.Append(" select a.billtype,sum(a.qty) as qty ,sum(a.total) as total,b.loginid,b.loginname from   ");
            sql.Append(" (  ");
            // Sales and sale orders are merged under the type 'saleorsaleorder'. qty counts bills
            // rather than items, and total is the sum of pdaqty*pdaprice over the bills' lines,
            // rounded up by CEILING.
            sql.Append(" select a.loginid,a.loginname, 'saleorsaleorder' as billtype, CEILING(count(a.billnumberid))as qty,CEILING(sum(b.total))as total from MdD9_Billindex a   ");
            sql.Append(" join   ");
            sql.Append(" (  ");
            // Per-bill subtotal: line quantities and line amounts summed per billnumberid.
            sql.Append(" select sum(pdaqty)as qty,sum(pdaqty*pdaprice)as total,a.billnumberid from MdD9_Billindex_List a join MdD9_Billindex b on   a.billnumberid=b.billnumberid group by a.billnumberid   ");
            sql.Append(" ) b on a.billnumberid=b.billnumberid   ");
            sql.Append(" join MdD9_User c on a.loginid=c.loginid   ");
            sql.Append(" where (a.billtype='sale' or a.billtype='SaleOrder') and  CONVERT(varchar(10), a.billdate, 20) between @BeginDate AND @EndDate ");
            sql.Append(" group by a.loginid,a.loginname   ");
            sql.Append(" union   ");
            // Sale returns keep their own type 'SaleBack' and use the same bill count and
            // line-amount total.
            sql.Append(" select a.loginid,a.loginname,a.billtype, CEILING(count(a.billnumberid))as qty,CEILING(sum(b.total))as total from MdD9_Billindex a ");
            sql.Append(" join   ");
            sql.Append(" (  ");
            sql.Append(" select sum(pdaqty)as qty,sum(pdaqty*pdaprice)as total,a.billnumberid from MdD9_Billindex_List a join MdD9_Billindex b on   a.billnumberid=b.billnumberid group by a.billnumberid   ");
            sql.Append(" ) b on a.billnumberid=b.billnumberid   ");
            sql.Append(" where a.billtype='SaleBack' and  CONVERT(varchar(10), a.billdate, 20) between @BeginDate AND @EndDate ");
            sql.Append(" group by a.billtype,a.loginid,a.loginname   ");
            sql.Append(" union   ");
            // Collection bills get qty 0 and a total that is the sum of pdaprice alone, with no
            // quantity factor.
            sql.Append(" select loginid,loginname,billtype,sum(qty),sum(total) from(  ");
            sql.Append(" select a.loginid,a.loginname,a.billtype, CEILING(sum(b.qty))as qty,CEILING(sum(b.total))as total from MdD9_Billindex a   ");
            sql.Append(" join   ");
            sql.Append(" (  ");
            sql.Append(" select 0 as qty, sum(pdaprice)as total,a.billnumberid from MdD9_Billindex_List a join MdD9_Billindex b on a.billnumberid=b.billnumberid group by a.billnumberid   ");
            sql.Append(" ) b on a.billnumberid=b.billnumberid   ");
            sql.Append(" where a.billtype='CollectionBill' and  CONVERT(varchar(10), a.billdate, 20) between @BeginDate AND @EndDate ");
            sql.Append(" group by a.billtype,a.loginid,a.loginname  ");
            sql.Append(" ) a group by billtype,a.loginid,a.loginname   ");
            sql.Append(" ) a   ");
            sql.Append(" join MdD9_User b on a.loginid=b.loginid   ");
            // Rows come out ordered by loginid, but the matching below scans every row, so this
            // order does not affect the result.
            sql.Append(" group by a.billtype,b.loginid,b.loginname order by b.loginid; ");
            //collectionbill累计收款只查询销售
            saleCollectionSql.Append(" SELECT a.LoginID,a.LoginName,'CollectionBill' as BillType, 0 as Qty,a.PayMoney as Total  ");
            saleCollectionSql.Append(" FROM MdD9_Billindex a   ");
            // Selects the amount paid on Sale bills in the range. These amounts are added to
            // collection totals below.
            saleCollectionSql.Append(" WHERE a.BillType='Sale' AND CONVERT(varchar(10), a.BillDate, 20) BETWEEN @BeginDate AND @EndDate ");
            // Drops rows whose PayMoney is empty, NULL, '0' or '0.00000000', so only non-zero text
            // values reach the parsing step.
            saleCollectionSql.Append(" AND a.PayMoney!='' AND ISNULL( a.PayMoney,'')<>'' AND a.PayMoney!='0' AND a.PayMoney!='0.00000000' ");
            // Every non-deleted user gets an entry in the result, whether or not they have bills.
            usersSql = string.Format(@"SELECT* FROM MdD9_User WHERE Deleted = 0");
            try
            {
                // Three separate queries run on the same DbName. Bill totals and sale payments use
                // the Dapper helper with the dates, and users use the plain helper.
                billTotals = SQLDBManger.getDbDapperHelper(data.DbName).QueryToDataTable(sql.ToString(), param);//合并
                saleCollections = SQLDBManger.getDbDapperHelper(data.DbName).QueryToDataTable(saleCollectionSql.ToString(), param);//合并
                users = SQLDBManger.getDbHelper(data.DbName).Query(usersSql).Tables[0];
                // If either the bill totals or the users come back empty, the list stays empty and
                // result and message stay as empty strings, not "0".
                if (billTotals != null && billTotals.Rows.Count != 0 && users != null && users.Rows.Count != 0)
                {
                    // Loops over users, then over bill rows, so the work grows with users × bill
                    // rows.
                    for (int i = 0; i < users.Rows.Count; i++)
                    {
                        // Each user starts with a fresh model, so values never carry over from the
                        // previous user.
                        summary = new ReportDaySumMaryModel();

                        for (int j = 0; j < billTotals.Rows.Count; j++)
                        {
                            if (users.Rows[i]["loginid"].ToString() == billTotals.Rows[j]["loginid"].ToString())//找同一条数据
                            {
                                // On the user's CollectionBill row, the user's sale payments are
                                // added to the collection-bill total.
                                if (billTotals.Rows[j]["billtype"].ToString() == "CollectionBill") //销售的收款金额加自带的收款金额得出收款金额
                                {
                                    decimal saleCollected = 0;
                                    if (saleCollections != null && saleCollections.Rows.Count != 0)
                                    {
                                        for (int h = 0; h < saleCollections.Rows.Count; h++)
                                        {
                                            if (!string.IsNullOrEmpty(saleCollections.Rows[h]["total"].ToString()) && users.Rows[i]["loginid"].ToString() == saleCollections.Rows[h]["loginid"].ToString())
                                            {
                                                // A PayMoney text may hold several comma-separated
                                                // amounts. Each part is parsed and summed, for
                                                // example "20,5" adds 25. An unparseable part
                                                // throws, and the catch turns it into result "0".
                                                string[] payMoneyParts = saleCollections.Rows[h]["total"].ToString().Split(',');
                                                for (int s = 0; s < payMoneyParts.Length; s++)
                                                {
                                                    saleCollected += decimal.Parse(payMoneyParts[s]);
                                                }
                                            }
                                        }
                                    }
                                    // For example, a collection total of 100 plus sale payments 30
                                    // and "20,5" gives 155, formatted "155.00". Sale payments are
                                    // counted only for users who also have a CollectionBill row.
                                    // The "#.00" format renders zero as ".00".
                                    summary.CollectionBillTotal = (decimal.Parse(billTotals.Rows[j]["total"].ToString()) + saleCollected).ToString("#.00");
                                }
                                if (billTotals.Rows[j]["billtype"].ToString() == "SaleBack")
                                {
                                    // Count and amount are copied as the database text, with no
                                    // reformatting.
                                    summary.BackSaleQty = billTotals.Rows[j]["qty"].ToString();
                                    summary.BackSaleTotal = billTotals.Rows[j]["total"].ToString();
                                }
                                if (billTotals.Rows[j]["billtype"].ToString() == "saleorsaleorder")
                                {
                                    summary.SaleQty = billTotals.Rows[j]["qty"].ToString();
                                    summary.SaleTotal = billTotals.Rows[j]["total"].ToString();
                                }
                                // Set from whichever matching row is read last. All rows for one
                                // user carry the same id and name.
                                summary.LoginID = billTotals.Rows[j]["loginid"].ToString();
                                summary.LoginName = billTotals.Rows[j]["loginname"].ToString();
                            }
                        }
                        // Added even when no bill row matched, leaving every field null for that
                        // user.
                        _list.Add(summary);
                    }
                    result = "1";
                    message = "SUC";
                }
            }
            catch (Exception ex)
            {
                // Any query or parse exception discards partial work: result "0" and the list as
                // built so far.
                result = "0";
                message = "接口有误：" + ex.Message.ToString();
            }
            // The list goes back as the data payload, with one entry per user in the order of the
            // users query.
            return PublicParmBackClass.PhoneBackResult(result, message, _list);
        }
        #endregion
        #endregion

        #endregion
    }
}
