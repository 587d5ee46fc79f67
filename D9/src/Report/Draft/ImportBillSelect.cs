/*
 * Builds the bill-type choices for the draft import page and stores them in the page context under
 * BillTypeItem. GetBillTypeList runs one parameterized query for the current session user and
 * joins the returned ID=Name items with commas, or returns null when nothing matches.
 */
using Galbenia.Web.Script;
using Galbenia.Task;
using System.Data;
using D9.BLL;

namespace D9.Report.Draft
{
    public class ImportBillSelect : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The list must be in Context before the page renders, so it is built right after base
            // initialization.
            Context["BillTypeItem"] = GetBillTypeList();
        }
        public string GetBillTypeList()
        {
            string ConnStr = SessionManager.ConnectionString;
            using (var task = new Task(ConnStr))
            {
                string str = string.Empty;
                DataTable dt = new DataTable();
                // Operator ID 1 gets both named bill types that have a type-19 jurisdiction entry.
                // Any other operator gets a type only if one of the operator's roles grants that
                // jurisdiction with opp = 1. Each row comes back as the bill type ID, '=' and the
                // bill name.
                string SQL = @"IF (@OperID <> 1)
                              BEGIN
								  SELECT CONVERT(VARCHAR,BillTypeID,120) + '=' + BillName AS ListItem FROM PD_BillType BillType
									  INNER JOIN SS_Jurisdiction _Jur ON BillType.BillName = _Jur.JurName AND _Jur.JurTypeID = 19
									  INNER JOIN SS_Role_Jur _Role ON _Jur.JurID = _Role.JurID
									  INNER JOIN SS_Oper_Role _Oper_Role ON _Role.RoleID = _Oper_Role.RoleID 
									  INNER JOIN BD_Employee Ely ON _Oper_Role.OperID = Ely.ElyID AND Ely.ElyID = @OperID
								  WHERE BillType.BillName IN ('采购入库单','销售出库单') AND _Role.opp = 1
                              END
                              ELSE
                              BEGIN
								  SELECT CONVERT(VARCHAR,BillTypeID,120) + '=' + BillName AS ListItem FROM PD_BillType BillType
								  INNER JOIN SS_Jurisdiction _Jur ON BillType.BillName = _Jur.JurName AND _Jur.JurTypeID = 19
								  WHERE BillType.BillName IN ('采购入库单','销售出库单')
                              END";
                // The session user ID picks which branch of the IF runs and also filters the role
                // join.
                task.AddParameter("@OperID", SessionManager.UserID);
                dt = task.ExecuteSQL(SQL);
                if (dt.Rows.Count >= 1)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        str = str + dr["ListItem"].ToString() + ",";
                    }
                    str = str.Substring(0, str.Length);
                }
                else
                {
                    // No rows gives null rather than an empty string, so the page sees null for
                    // BillTypeItem.
                    str = null;
                }
                return str;
            }
        }
    }
}
