/*
 * Serves two phone report endpoints by turning a JSON request into paged SQL queries. Each method
 * deserializes the request into its root object, builds the SQL text with a StringBuilder, and
 * turns the one-based page number CountNub and PageSize into paging settings. Results go back
 * through PublicParmBackClass.PhoneBackResult with code "1". GetBTypeAPTotalLinerReport lists
 * receivable and payable totals for each business partner, optionally filtered to one partner or
 * one partner category. GetATypeTotalReport rolls account balances up to the direct children of an
 * account and adds a grand total.
 */
using SoltaVel.DBManager;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;


namespace SoltaVel.CodeClass.PhoneClass.MethodClass
{
    public partial class D9PhoneReportClass : PhoneBaseClass
    {
        #region  业务往来明细账
        /// <summary>
        /// 业务往来明细账
        /// </summary>
        /// <param name="jsonData"></param>
        /// <returns></returns>
        public HttpResponseMessage GetBTypeAPTotalLinerReport(dynamic jsonData)
        {
            // The request is trimmed before deserializing, and a null BTypeID_ would make the
            // later Trim calls throw.
            GetBTypeAPTotalLinearReportRootObject RootObject = JsonConvert.DeserializeObject<GetBTypeAPTotalLinearReportRootObject>(jsonData.ToString().Trim());
            // The same trimmed id is bound twice: the anonymous object feeds the Dapper lookups,
            // and the SqlParameter array feeds the final paged query. Both use the name @BTypeID_.
            var partnerParam = new { BTypeID_ = RootObject.BTypeID_.Trim() };

            SqlParameter[] sqlParams = { new SqlParameter("@BTypeID_", RootObject.BTypeID_.Trim()) };

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(@"Select distinct b.BTypeID as BTypeID_,'' ParID,'0' Sonnum, B.FullName as BTypeName,    
                                  ISNULL(Cast(Cast(BB.ARTotal as decimal(18,2)) as varchar(20)),'') as ARTotal ,    
                                  ISNULL(Cast(Cast(BB.APTotal as decimal(18,2)) as varchar(20)),'')  as APTotal ,   
                                  ISNULL(Cast(Cast(BB.YRTotal as decimal(18,2)) as varchar(20)),'') as YRTotal ,   
                                  ISNULL(Cast(Cast(BB.YPTotal as decimal(18,2)) as varchar(20)),'') as YPTotal    
                                  From 
                                  (SELECT b.BTypeID,b.BTypeName AS FullName,b.Stt  FROM BD_Btype b WHERE 
                                  1=1");
            // An empty id adds no filter, so every partner with stt '1' is listed.
            if (RootObject.BTypeID_.Length > 0)
            {
                // A row here means the id is a category Path, so the filter takes every partner
                // whose type has that Path; otherwise the id is matched as a single partner id.
                DataTable _TypeTable = SQLDBManger.getDbDapperHelper(RootObject.DbName).QueryToDataTable($"SELECT 1 FROM BD_Btype_type WHERE Path=@BTypeID_", partnerParam);

                if (_TypeTable.Rows.Count > 0)
                {
                    sb.AppendFormat(
                       $@"and b.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path=@BTypeID_)");
                }
                else
                {
                    sb.AppendFormat($@"and b.BTypeID =@BTypeID_");
                }
            }
            // Closes the partner subquery and left joins the totals. Partners with no BD_ARAP rows
            // keep NULL totals, which ISNULL turns into empty strings.
            sb.AppendFormat($@") b
                                   Left Join (    
                                  Select BTypeID as TypeID,Sum(QmAR) as ARTotal,
                                  Sum(QmAP) as APTotal,SUM(QmBR) YRTotal  ,SUM(QmBP) YPTotal    From BD_ARAP apar WHERE 1=1");
            // The same category-or-partner choice is applied to BD_ARAP, so the summed rows cover
            // the same partners as the outer list.
            if (RootObject.BTypeID_.Length > 0)
            {
                DataTable _TypeTable = SQLDBManger.getDbDapperHelper(RootObject.DbName).QueryToDataTable($"SELECT 1 FROM BD_Btype_type WHERE Path=@BTypeID_", partnerParam);

                if (_TypeTable.Rows.Count > 0)
                {
                    sb.AppendFormat(
                       $@"and apar.BTypeID IN  (SELECT BW.BTypeID FROM dbo.BD_Btype BW,dbo.BD_Btype_Type BWT WHERE BW.BtypeTypeID=BWT.BtypeTypeID AND BWT.Path=@BTypeID_)");
                }
                else
                {
                    sb.AppendFormat($@"and apar.BTypeID =@BTypeID_");
                }
            }
            // The totals are grouped by partner, so each partner joins at most one row.
            sb.AppendFormat($@" GROUP BY BTypeID  ) BB On BB.TypeID=B.BTypeID  Where B.stt='1' ");

            
            Dictionary<string, object> paramer = new Dictionary<string, object>();
            paramer["isNeedPaging"] = true;
            // Example: CountNub "3" with a PageSize of 20 gives startIndex 40. A non-numeric
            // CountNub makes int.Parse throw.
            paramer["startIndex"] = (int.Parse(RootObject.CountNub) - 1) * PageSize;
            paramer["pageLength"] = PageSize;

            return PublicParmBackClass.PhoneBackResult("1", "", SQLDBManger.getDbHelper(RootObject.DbName).QueryTable(sb.ToString(), paramer, sqlParams));

        }

        #endregion

        #region 科目横向总计账

        public HttpResponseMessage GetATypeTotalReport(dynamic jsonData)
        {

            GetATypeTotalReportRootObject rootObject = JsonConvert.DeserializeObject<GetATypeTotalReportRootObject>(jsonData.ToString().Trim());
            StringBuilder strSQL = new StringBuilder();
            // An empty account id falls back to "00001", the path the queries below are built
            // around.
            if (rootObject.ATypeID_.Trim().Length == 0)
            {
                rootObject.ATypeID_ = "00001";
            }
            SqlParameter[] sqlParams = { new SqlParameter("@ATypeID_", rootObject.ATypeID_.Trim()) };
            var accountParam = new { ATypeID_ = rootObject.ATypeID_.Trim() };

            string SortType = String.Empty;
            if (rootObject.SortID == "3")
            {
                SortType = "DESC";
            }
            else if (rootObject.SortID == "4")
            {
                SortType = "ASC";
            }

            // Lists the direct children of the account whose PATH equals @ATypeID_, limited to
            // three path prefixes. Subquery jj sums QmBalances over descendant accounts, keyed by
            // the first len(@ATypeID_)+5 characters of their path, so each child path is its
            // parent path plus five characters. Example: with "00001", balances under
            // '0000100002…' roll up to child '0000100002'. Children with no balances get ''.
            strSQL.AppendFormat(@"SELECT  aa.path ATypeID_ ,ISNULL(jj.Total,'') as Total, aa.ParID As ParID_,aa.Sonnum as    Sonnum,aa.FinanceName as ATypeName from 
                                    (
                                    select * from  BD_Finance aa   where ParID=(SELECT FinanceID FROM dbo.BD_Finance WHERE  PATH = @ATypeID_ )
                                    AND (aa.PATH LIKE '0000100001%' OR aa.PATH LIKE '0000100002%' OR aa.path LIKE '0000100003%')
                                    ) aa     left join (    
                                    select SubString(a.Path,1,len(@ATypeID_)+5) ATypeID_,     CASE WHEN   Cast(sum(ISNULL(AT.QmBalances,0)) as int)=sum(ISNULL(AT.QmBalances,0))     
                                    THEN Cast(Cast(sum(ISNULL(AT.QmBalances,0)) as decimal(18,2)) as    varchar(20)) ELSE Cast(Cast(sum(ISNULL(AT.QmBalances,0)) as decimal(18,2)) as varchar(20)) END as Total    
                                    from BD_Funds at,   BD_Finance A     where  a.FinanceID=at.FinanceID AND (a.Path LIKE '0000100001%' OR a.path LIKE '0000100002%' OR a.path LIKE '0000100003%' )    
                                    GROUP by SubString(a.Path,1,len(@ATypeID_)+5)  )jj      
                                    on aa.path=jj.ATypeID_
                                    ");

            // Grand total for the chosen account, matched either by FinanceID as text or by path
            // prefix, within the same three path prefixes.
            string sum = $@"select SUM(AT.QmBalances)  as Total
                                        from BD_Funds at,BD_Finance A where a.FinanceID = at.FinanceID AND(a.Path LIKE '0000100001%' OR a.path LIKE '0000100002%' OR a.path LIKE '0000100003%')
                                        and(CAST(a.FinanceID AS VARCHAR(50)) = @ATypeID_ OR a.[Path] LIKE @ATypeID_ + '%')";


            DataTable SumTable = SQLDBManger.getDbDapperHelper(rootObject.DbName).QueryToDataTable(sum, accountParam);

            Dictionary<string, object> paramersValue = new Dictionary<string, object>();
            paramersValue["isNeedPaging"] = true;
            paramersValue["startIndex"] = (int.Parse(rootObject.CountNub) - 1) * PageSize;
            paramersValue["pageLength"] = PageSize;

            Dictionary<string, object> rdata = new Dictionary<string, object>();
            // An aggregate without GROUP BY always returns one row, so Rows[0] exists. If no rows
            // match, SUM is NULL and the ToString call gives an empty string.
            rdata.Add("SumTotal", SumTable.Rows[0]["Total"].ToString().Trim());
            // The response pairs the unpaged grand total with one page of child rows.
            rdata.Add("BodyList", SQLDBManger.getDbHelper(rootObject.DbName).QueryTable(strSQL.ToString(), paramersValue, sqlParams));          
            return PublicParmBackClass.PhoneBackResult("1", "", rdata);
        }
        #endregion
    }
}
