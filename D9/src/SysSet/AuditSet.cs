/*
 * Runs the audit-settings page. The grid calls the procedure UP_SS_AuditSetQuery for one bill type
 * and page, and the bill-type list comes from PD_BillType. DelPro removes one audit setting inside
 * a transaction on a single DbHelper. ChangeBillAuditStatus runs first on that same helper and
 * transaction: it resets the affected draft bills to AuditStatus 2 and removes their unfinished
 * audit records. Then the step reasons, the details and the setting itself are deleted.
 */
using D9.BLL;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using StructureMap;
using D9.Base;

namespace D9.SysSet
{
    public class AuditSet : D9.Base.BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["gridDataSource"] = DataSource(null);
            Context["billtypes"] = GetBillTypes();
        }

        protected override int GetMenuId()
        {
            // This menu ID identifies the page to the base page class.
            return 3002;
        }

        public IPagerDataSource DataSource(IHashObject Params)
        {
            return new GridSpPagerSource(Params, (param, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                // Without a BillTypeID the grid gets an empty result and the procedure is not
                // called.
                if (!param.ContainsKey("BillTypeID")) return result;
                task.AddParameter("@BillTypeID", param["BillTypeID"]);
                // Paging defaults to page 1 with 15 rows when the request omits these values.
                task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                DataTable table = task.ExecuteProcedure("UP_SS_AuditSetQuery");
                result.Data = table;            
                return result;
            });
        }

        private IHashObjectList GetBillTypes()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {                
                // This keeps the bill types whose ID starts with a digit of 6 or less, drops four
                // listed IDs, and orders them by SortID.
                string sql = @"SELECT billtypeid,billname FROM dbo.PD_BillType WHERE LEFT(BillTypeID,1)<=6 AND BillTypeID NOT IN(311,307,507,508) ORDER BY SortID";
                return db.Select(sql);
            }
        }

        [WebMethod()]
        public bool DelPro(int SetID)
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                db.AddParameter("@SetID", SetID);
                string str = "SELECT COUNT(1) FROM SS_AuditSet WHERE ID=@SetID";                
                // A setting that no longer exists counts as deleted: the method returns true with
                // no changes.
                if (db.ExecuteIntSQL(str)==0) return true;
                // The transaction starts after the existence check, so the status reset and all
                // the deletes commit or roll back together.
                db.BeginTransaction();
                try
                {
                    //先将单据更新成未审核
                    ChangeBillAuditStatus(db,SetID);
                    //删除步骤对应的原因              
                    //删除步骤、审核设置明细、审核设置
                    string deleteSql = @"DELETE FROM dbo.SS_AuditStepReason WHERE EXISTS(SELECT 1 FROM SS_AuditSetDetail WHERE ID=SS_AuditStepReason.SetDID AND  SetID=@SetID)
                                   DELETE FROM dbo.SS_AuditSetDetail WHERE SetID=@SetID 
                                   DELETE FROM SS_AuditSet WHERE ID=@SetID";
                    db.AddParameter("@SetID", SetID);                   
                    db.ExecuteNonQuerySQL(deleteSql);
                    db.CommitTransaction();
                    return true;
                }
                catch
                {
                    // Any exception, including one from ChangeBillAuditStatus, undoes every change
                    // and is reported only as false.
                    db.RollbackTransaction();
                    return false;
                }               
            }
        }

        private void ChangeBillAuditStatus(DbHelper db,int SetID)
        {
            string billTable;
            string deptID;
            //获取单据数据表、BillTypeID             
            db.AddParameter("@SetID", SetID);
            // The bill type comes from the setting, and its BillTable names the table whose bills
            // get reset.
            string str = "SELECT BillTable,BillTypeID,BillTypeID FROM PD_BillType WHERE BillTypeID=(SELECT TOP 1 BillTypeID FROM SS_AuditSet WHERE ID=@SetID)";
            IHashObject billType = db.SelectFirstRow(str);
            billTable = billType["BillTable"].ToString();
            //获取审核设置的的部门范围和范围
            db.AddParameter("@SetID", SetID);
            DataRow set = db.ExecuteFirstRowSQL("SELECT DeptID,Range FROM SS_AuditSet WHERE ID=@SetID");
            // Column 0 is DeptID; an empty string means the setting covers all departments.
            deptID = set[0].ToString();
            
            //将单据审核状态改为未审核
            string upStr = string.Format(@"Update {0} SET AuditStatus=2 WHERE AuditStatus<>4 AND IsDraft=1 {{0}}", billTable);
            string upWhere = "";

            //限制部门范围
            if (deptID != "")
            {
                db.AddParameter("@DeptID", deptID);
                // DeptID is a comma-separated list split by UF_OT_Split_Int. A bill matches when
                // its department is a leaf (SonNum=0) whose Path starts with the Path of a listed
                // department, so that department or any of its descendants.
                upWhere = string.Format(@" AND  EXISTS(SELECT 1 FROM  BD_Dept d
                                                            INNER JOIN dbo.BD_Dept d2 ON d.Path LIKE d2.Path+'%'
                                                            INNER JOIN dbo.UF_OT_Split_Int(@DeptID,',')d3 ON d3.typeid=d2.DeptID
                                                            WHERE d.SonNum=0 AND d.DeptID={0}.DeptID) ", billTable);               
            }
            //拆卸单 损溢单 调拨单 其他收支单 限制单据类型范围
            if (Array.IndexOf(new string[] { "PD_LossSpillBill", "PD_InOutWhsBill", "PD_AllotBill", "MF_FeeRecBill","MF_ARAPBill","MF_PayRecBill" }, billTable) >= 0)
            {
                db.AddParameter("@BillTypeID", billType["BillTypeID"]);
                upWhere += " AND BillTypeID=@BillTypeID ";
            }
            //维修派工 限制维修、非维修
            if (Array.IndexOf(new string[] { "201", "202", "404", "405", "305" }, billType["BillTypeID"].ToString()) >= 0 && set["Range"].ToString() != "1")
            {
                db.AddParameter("@Range", set["Range"]);
                upWhere += " AND IsOS=@Range-2 ";
            }
            db.ExecuteNonQuerySQL(string.Format(upStr, upWhere)); 

            // Only audits of this setting that are not finished (IfAudit<>1) are removed. Children
            // go first, because each child delete finds its rows through the parent rows:
            // PD_BillAuditEly through the steps, then the steps through the auditing bills, then
            // the auditing bills.
            string delStr = @"DELETE FROM dbo.PD_BillAuditEly WHERE EXISTS(
                                SELECT 1 FROM PD_BillAuditStep b INNER JOIN  PD_AuditingBill a ON b.AuditingID=a.ID 
                                WHERE a.AuditSetID=@ID AND a.IfAudit<>1 AND b.ID=PD_BillAuditEly.AuditStepID)
                                DELETE FROM PD_BillAuditStep WHERE EXISTS(
                                SELECT 1 FROM PD_AuditingBill a WHERE a.AuditSetID=@ID AND a.ID=PD_BillAuditStep.AuditingID AND a.IfAudit<>1)
                                DELETE FROM  PD_AuditingBill WHERE AuditSetID=@ID AND IfAudit<>1 ";

            db.AddParameter("@ID", SetID);
            db.ExecuteNonQuerySQL(delStr);
              
        }
    }
}
