/*
 * Backs a page that edits one approval scheme for a bill type. Initialize fills the form with
 * defaults, or for edit and copy with a scheme loaded by GetData. GetData regroups the stored
 * procedure's detail rows into up to five levels and renders each step's reasons as text. SaveData
 * writes the form back through one DbHelper: CheckRepet rejects a duplicate code or overlapping
 * departments before the transaction opens. ChangeBillAuditStatus then resets affected draft
 * bills, SaveMain writes the scheme row, SaveDetail rebuilds the steps and SaveStepReason stores
 * their reasons, with new IDs passed forward through the data object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.SysSet;
using D9.Model;
using D9.BLL;
using D9.BLL.Bill;

namespace D9.SysSet
{
    [Galbenia.Web.Script.NeedLogin]
    public class AuditSetInfo : Galbenia.Web.Script.Page
    {
        /// <summary>
        /// Business object behind ExactDtype and ExactOperator, created once per page instance.
        /// </summary>
        private D9.BLL.Bill.BillParentBLL bll = new D9.BLL.Bill.BillParentBLL();
        public override void Initialize()
        {
            base.Initialize();
            // The display name is passed on with every "&gt;" removed.
            Context["BillTypeName"] = pageParams["BillTypeName"].ToString().Replace("&gt;","");
            // Bill types whose schemes can be limited by Range; ChangeBillAuditStatus checks the
            // same five IDs, so the two lists must change together.
            string[] billtypeidList = new string[] { "201", "202", "404", "405", "305" };
            IHashObject obj = new HashObject();
            obj["BillTypeID"] = pageParams["BillTypeID"];
            // A new scheme starts with all five levels at Type 1, enabled, Range 1, and department
            // -1 shown as 全部; SaveData later turns -1 into an empty DeptID.
            for (int i = 1; i <= 5; i++)
            {
                obj[string.Format("Type{0}", i)] = 1;
            }
            obj["IfUse"] = 1;
            obj["Range"] = 1;
            obj["DeptID"] = -1;
            obj["DeptName"] = "全部";
            // Any Type other than Add loads the stored scheme named by the ID parameter; a missing
            // Type is handled like Add.
            if (pageParams.ContainsKey("Type") && pageParams["Type"].ToString()!="Add")
            {
                obj = GetData();
                // Copy drops the ID so SaveMain inserts a new row and ChangeBillAuditStatus treats
                // it as an add, and drops the departments so the copy is not flagged at once by
                // CheckRepet's overlap test against its source.
                if (pageParams["Type"].ToString() == "Copy")
                {
                    obj.Remove("ID");
                    obj.Remove("DeptID");
                    obj.Remove("DeptName");
                }
            }
            Context["obj"] = obj;
            // HasOS tells the page whether this bill type is one of the five where Range filters
            // bills.
            Context["HasOS"] = Array.IndexOf<string>(billtypeidList, pageParams["BillTypeID"].ToString()) >= 0;
        }

        private IHashObject GetData()
        {
            // Templates keyed by "rt_" plus ItemsID; {0} and {1} are filled from the reason's
            // Value when the step text is built below.
            IHashObject reasonNames = new HashObject();
            reasonNames["rt_1"] = "必须全部审核";
            reasonNames["rt_2"] = "高于预设价{0}审核";
            reasonNames["rt_3"] = "单据金额从{0}到{1}元审核";
            reasonNames["rt_4"] = "商品超过库存上限审核";
            reasonNames["rt_5"] = "付款金额高于等于{0}元审核";
            reasonNames["rt_6"] = "收款金额高于等于{0}元审核";
            reasonNames["rt_7"] = "单据金额高于等于{0}元审核";
            reasonNames["rt_8"] = "存在赠品需审核";
            reasonNames["rt_9"] = "售价小于等于成本价需审核";

            reasonNames["rt_10"] = "有超期有应收款需审核";
            reasonNames["rt_11"] = "低于预设价{0}审核";
            reasonNames["rt_12"] = "低于往来单位对应预设价审核";
            int setID = Convert.ToInt32(pageParams["ID"]);
            DataTable[] result = null;
            using (var Db = new DbHelper(SessionManager.ConnectionString))
            {
                Db.AddParameter("@SetID", setID);
                // The procedure returns three tables in this order: the scheme row, its detail
                // steps and the reasons of all steps.
                result = Db.ExecuteProcedureEx("UP_SS_AuditSetDetailQuery");
            }
            IHashObject data = DbHelper.DataTableFirstRowToObject(result[0]);
            // An unknown SetID yields an empty scheme rather than null, so the level keys below
            // can still be written.
            if (data == null) data = new HashObject();
            IHashObject mian = data;
            IHashObjectList detail = DbHelper.DataTableToObjectList(result[1]);
            IHashObjectList reasons = DbHelper.DataTableToObjectList(result[2]);
            // Detail rows must arrive ordered by Level, because level only counts up by one on
            // each change: Levels 1,1,2 become detail1 with two steps and detail2 with one, and
            // Levels 1 then 3 would still be filed as detail2.
            int level = 0;
            IHashObjectList tempObjList = new HashObjectList();
            foreach (IHashObject row in detail)
            {
                // On entering a new level, the previous level's list is stored, and the new
                // level's Type is taken from its first row.
                if (Convert.ToInt32(row["Level"]) != level)
                {
                    if (level > 0)
                    {
                        mian["detail" + level.ToString()] = tempObjList;
                    }
                    level++;
                    mian["Type" + level.ToString()] = row["Type"];
                    tempObjList = new HashObjectList();
                }
                //生成原因
                StringBuilder sb = new StringBuilder();
                IHashObjectList reasonsRow = new HashObjectList();
                // Every reason is scanned for every step, keeping those whose SetDID equals the
                // step ID.
                foreach (IHashObject reason in reasons)
                {
                    if (reason["SetDID"].Equals(row["ID"]))
                    {
                        string value = reason["Value"].ToString();
                        string id = reason["ItemsID"].ToString();
                        #region 生成审核原因内容
                        // A stored string "null" means the item has no value, so its template is
                        // appended as it stands.
                        if (value == "null")
                        {
                            sb.AppendFormat("{0};", reasonNames["rt_" + id]);
                        }
                        else if (id == "3")
                        {
                            // Item 3 carries a range written as "from,to" and must contain a
                            // comma; for example, "100,500" gives 单据金额从100到500元审核.
                            string[] temp = value.Split(',');
                            sb.AppendFormat(reasonNames["rt_" + id].ToString(), temp[0], temp[1]);
                            sb.Append(";");
                        }
                        else
                        {
                            // Other items fill the single placeholder; for example, item 7 with
                            // Value 1000 gives 单据金额高于等于1000元审核.
                            sb.AppendFormat(reasonNames["rt_" + id].ToString(), value);
                            sb.Append(";");

                        }
                        #endregion
                        reasonsRow.Add(reason);
                    }
                }
                // StepReason is the display text, with one semicolon after each reason; ReasonData
                // keeps the raw reason rows so the page can send them back for SaveStepReason.
                row["StepReason"] = sb.ToString();
                row["ReasonData"] = reasonsRow;
                tempObjList.Add(row);
            }
            // Stores the last level; with no detail rows at all, level is still 0 here, so an
            // empty list lands under detail0.
            mian["detail" + level.ToString()] = tempObjList;
            level++;
            // Levels after the last stored one default to Type 1, matching Initialize's defaults.
            for (; level <= 5; level++)
            {
                mian["Type" + level.ToString()] = 1;
            }
            return mian;
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactDtype(IHashObject pageParam)
        {
            // Both lookups hand the page parameters unchanged to BillParentBLL.
            return bll.ExactDtype(pageParam);
        }

        [WebMethod, NeedSyncProxy]
        public IHashObject ExactOperator(IHashObject pageParam)
        {
            return bll.ExactOperator(pageParam);
        }

        [WebMethod]
        public bool SaveData(IHashObject data)
        {
            using (DbHelper Db = new DbHelper(SessionManager.ConnectionString))
            {
                // -1 is the all-departments marker from Initialize; it is stored as an empty
                // DeptID, which the SQL in the helpers treats as covering every department.
                if (data["DeptID"].ToString() == "-1")
                {
                    data["DeptID"] = "";
                }
                // The duplicate checks run before the transaction and outside the try, so their
                // exceptions reach the caller with their message instead of a false result.
                CheckRepet(data, Db);
                Db.BeginTransaction();
                try
                {
                    // Must run before SaveMain: it reads the old DeptID and Range before they are
                    // overwritten, and it decides add versus edit from the absence of ID, which
                    // SaveMain sets on insert.
                    ChangeBillAuditStatus(Db, data);
                    SaveMain(data, Db);
                    // SaveDetail writes each step's new ID into data, and SaveStepReason needs
                    // those IDs, so this order is fixed.
                    SaveDetail(data, Db);
                    SaveStepReason(data, Db);
                    Db.CommitTransaction();
                    return true;
                }
                catch
                {
                    // Any failure inside the try undoes all four writes and is reported only as
                    // false.
                    Db.RollbackTransaction();
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets AuditStatus to 2 on the draft bills the scheme covers; for an edit it also deletes
        /// the scheme's audit records whose IfAudit is not 1.
        /// </summary>
        private void ChangeBillAuditStatus(DbHelper db,IHashObject data)
        {
            string query = "";
            db.AddParameter("@BillType", data["BillTypeID"]);
            // query holds the name of the table that stores this bill type, and is spliced into
            // the SQL text below.
            query = db.ExecuteFirstRowSQL("SELECT BillTable FROM PD_BillType WHERE BillTypeID=@Billtype")[0].ToString();
            string DeptID = data["DeptID"].ToString();
            bool add = !data.ContainsKey("ID");
            DataRow newRow = null;
            if (!add)
            {
                db.AddParameter("@ID", data["ID"]);
                 newRow= db.ExecuteFirstRowSQL("SELECT DeptID,Range FROM SS_AuditSet WHERE ID=@ID");
            }
            // On edit, old and new departments are merged so bills under either are reset; for
            // example, new "3,5" and old "7" give "3,5,7". An empty old DeptID means the old
            // scheme covered every department, so the filter is dropped.
            if (!add && DeptID != "")
            {
                string temp = newRow[0].ToString();
                if (temp == "")
                {
                    DeptID = "";
                }
                else
                {
                    DeptID = string.Format("{0},{1}", DeptID, temp);
                }
            }
            // {{0}} survives this Format as {0}, to be filled later with the conditions built in
            // sp; rows with AuditStatus 4, or with IsDraft other than 1, are left alone.
            string empty = string.Format("Update {0} SET AuditStatus=2 WHERE AuditStatus<>4 AND IsDraft=1 {{0}}", query);
            string sp = "";
            if (DeptID != "")
            {
                db.AddParameter("@DeptID", DeptID);
                // Matches bills whose department is a leaf (SonNum 0) at or below any listed
                // department, using the Path prefix test.
                sp = string.Format(@" AND  EXISTS(SELECT 1 FROM  BD_Dept d
                                                            INNER JOIN dbo.BD_Dept d2 ON d.Path LIKE d2.Path+'%'
                                                            INNER JOIN dbo.UF_OT_Split_Int(@DeptID,',')d3 ON d3.typeid=d2.DeptID
                                                            WHERE d.SonNum=0 AND d.DeptID={0}.DeptID) ", query);
            }
            // These tables hold several bill types, so the update is narrowed to the current one.
            string[] BillList = new string[] { "PD_LossSpillBill", "PD_InOutWhsBill","PD_AllotBill","MF_FeeRecBill","MF_ARAPBill","MF_PayRecBill" };
            if (Array.IndexOf<string>(BillList, query) >= 0)
            {
                db.AddParameter("@BillTypeID", data["BillTypeID"]);
                sp += " AND BillTypeID=@BillTypeID ";
            }

            string[] osBillTypeIds = new string[] { "201", "202", "404", "405", "305" };
            // For the five Range-aware types with Range other than 1, only bills with IsOS equal
            // to Range minus 2 are reset; for example, Range 3 matches IsOS 1. An edit that
            // changes Range adds no IsOS filter, so bills of both kinds are reset.
            if (Array.IndexOf<string>(osBillTypeIds, data["BillTypeID"].ToString()) >= 0 && data["Range"].ToString()!= "1")
            {
                if (add || (!add && newRow["Range"].ToString() == data["Range"].ToString()))
                {
                    db.AddParameter("@Range", data["Range"]);
                    sp += " AND IsOS=@Range-2 ";
                }
            }
            db.ExecuteNonQuerySQL(string.Format(empty, sp));

            // Deletes children first: PD_BillAuditEly rows, then PD_BillAuditStep, then
            // PD_AuditingBill, each limited to records of this scheme whose IfAudit is not 1.
            if (!add)
            {
                //删除方案更改前的审核流程
                string temp = @"DELETE FROM dbo.PD_BillAuditEly WHERE EXISTS(
                                SELECT 1 FROM PD_BillAuditStep b INNER JOIN  PD_AuditingBill a ON b.AuditingID=a.ID 
                                WHERE a.AuditSetID=@ID AND a.IfAudit<>1 AND b.ID=PD_BillAuditEly.AuditStepID)
                                DELETE FROM PD_BillAuditStep WHERE EXISTS(
                                SELECT 1 FROM PD_AuditingBill a WHERE a.AuditSetID=@ID AND a.ID=PD_BillAuditStep.AuditingID AND a.IfAudit<>1)
                                DELETE FROM  PD_AuditingBill WHERE AuditSetID=@ID AND IfAudit<>1 ";
                db.AddParameter("@ID", data["ID"]);
                db.ExecuteNonQuerySQL(temp);
            }

        }

        /// <summary>
        /// Throws when another scheme already uses the ProjectCode, or when this scheme's
        /// departments overlap another scheme of the same bill type.
        /// </summary>
        private void CheckRepet(IHashObject data, DbHelper Db)
        {
            string sql = "";
            #region 检查编号是否已存在
            // When editing, both checks exclude the scheme's own row through the AND ID<>@ID
            // filter, which fills {0} in each query.
            if (data.ContainsKey("ID"))
            {
                sql = " AND ID<>@ID";
                Db.AddParameter("@ID", data["ID"]);
            }
            string check = "IF EXISTS(SELECT 1 FROM SS_AuditSet WHERE ProjectCode=@ProjectCode {0}) SELECT 1 ELSE SELECT 0";
            Db.AddParameter("@ProjectCode", data["ProjectCode"]);
            if (Db.ExecuteIntSQL(string.Format(check, sql)) == 1)
            {
                throw new Exception("方案编号已存在，请修改后重试！");
            }
            #endregion
            // An overlap means either scheme has an empty DeptID (all departments), or a
            // department of another scheme lies on the same Path branch as one of this scheme's;
            // for example, paths 001 and 001002 collide in either direction.
            string query = @"IF EXISTS(SELECT 1 FROM dbo.SS_AuditSet s  WHERE BillTypeID=@BillTypeID AND (DeptID='' OR @DeptID='') {0})
                                    OR EXISTS(SELECT 1 FROM
                                    (
                                    SELECT d.path FROM SS_AuditSet s,dbo.BD_Dept d
                                    WHERE EXISTS(SELECT 1 FROM  dbo.UF_OT_Split_Int(s.DeptID,',') a WHERE a.typeid=d.DeptID) AND BillTypeID=@BillTypeID {0}
                                    )a INNER JOIN
                                    (SELECT path FROM  BD_Dept d
                                    INNER JOIN
                                    dbo.UF_OT_Split_Int(@DeptID,',')d2
                                    ON d2.typeid=d.DeptID
                                    )b ON (a.Path LIKE b.PATH+'%' OR B.Path LIKE A.PATH+'%'))
                                    SELECT 1 ELSE SELECT 0";
            Db.AddParameter("@DeptID", data["DeptID"]);
            Db.AddParameter("@BillTypeID", data["BillTypeID"]);
            if (data.ContainsKey("ID"))
            {
                Db.AddParameter("@ID", data["ID"]);
            }
            if (Db.ExecuteIntSQL(string.Format(query, sql)) == 1)
            {
                throw new Exception("本方案适用部门与该单据类型其他方案适用部门有重复，请重新设置！");
            }
            
        }

        private void SaveMain(IHashObject data, DbHelper Db)
        {
            Db.AddParameter("@BillTypeID", data["BillTypeID"]);
            Db.AddParameter("@ProjectCode", data["ProjectCode"]);
            Db.AddParameter("@ProjectName", data["ProjectName"]);
            Db.AddParameter("@IfUse", data["IfUse"]);
            Db.AddParameter("@Range", data["Range"]);
            Db.AddParameter("@DeptID", data["DeptID"]);
            Db.AddParameter("@SignElyID", data["SignElyID"]);
            Db.AddParameter("@SpecElyID", data["SpecElyID"]);
            // Only the day is stored, formatted yyyy-MM-dd; it fills CreateDate on insert and
            // ModifyDate on update.
            Db.AddParameter("@NowDate", DateTime.Today.ToString("yyyy-MM-dd"));
            string insert = @"INSERT INTO dbo.SS_AuditSet(BillTypeID ,ProjectName ,ProjectCode ,IfUse,Range ,DeptID ,SignElyID,SpecElyID,CreateDate)
                                        VALUES (@BillTypeID ,@ProjectName ,@ProjectCode ,@IfUse,@Range ,@DeptID ,@SignElyID,@SpecElyID,@NowDate)
                                        SELECT SCOPE_IDENTITY()";
            string update = @"UPDATE dbo.SS_AuditSet SET BillTypeID=@BillTypeID ,ProjectName=@ProjectName ,ProjectCode=@ProjectCode,Range=@Range,
                                        IfUse=@IfUse ,DeptID=@DeptID ,SignElyID=@SignElyID,SpecElyID=@SpecElyID,ModifyDate=@NowDate WHERE ID=@ID ";
            string delete = "DELETE FROM dbo.SS_AuditStepReason WHERE EXISTS(SELECT 1 FROM SS_AuditSetDetail WHERE ID=SS_AuditStepReason.SetDID AND  SetID=@ID) DELETE FROM dbo.SS_AuditSetDetail WHERE SetID=@ID";
            // On insert, SCOPE_IDENTITY becomes data["ID"], which SaveDetail then uses as SetID.
            // On update, the old reasons and then the old steps are deleted so that SaveDetail and
            // SaveStepReason can rebuild them.
            if (!data.ContainsKey("ID"))
            {
                data["ID"] = Db.ExecuteIntSQL(insert);
            }
            else
            {
                Db.AddParameter("@ID", data["ID"]);
                Db.ExecuteNonQuerySQL(update);
                Db.AddParameter("@ID", data["ID"]);
                Db.ExecuteNonQuerySQL(delete);
            }
        }

        private void SaveDetail(IHashObject data, DbHelper Db)
        {
            int sort = 0;
            int paramIndex = 0;
            StringBuilder sb = new StringBuilder();
            // All steps go in one statement; OUTPUT copies each new detail ID into #temptable,
            // whose identity id numbers the rows from 1 in insert order.
            sb.Append("CREATE TABLE #temptable(id INT IDENTITY(1,1),detailid INT) ");
            sb.Append(@"INSERT INTO dbo.SS_AuditSetDetail( SetID ,Type ,Level ,StepName ,ElyID ,AuditType,Sort,StepID) 
                                OUTPUT INSERTED.ID INTO #temptable	VALUES ");
            Db.AddParameter("@SetID", data["ID"]);
            // Levels are read from detail1 upward and stop at the first missing key, so a gap
            // hides all later levels.
            for (int l = 1; l <= 5; l++)
            {
                string li = "detail" + l;
                if (!data.ContainsKey(li))
                {
                    break;
                }
                int count = 0;
                foreach (IHashObject temp in ((object[])data[li]))
                {
                    // With Type "1" every step gets its own StepID; with any other Type only the
                    // first step of a level advances sort, so that level's steps share one. For
                    // example, level 1 at Type 1 with two steps and level 2 at Type 2 with three
                    // steps give StepIDs 1,2,3,3,3.
                    if (data["Type" + l].ToString() == "1")//并行
                    {
                        sort++;
                    }
                    else if (count == 0)//串行
                    {
                        sort++;
                    }
                    // paramIndex gives each step unique parameter names across all levels.
                    paramIndex++;
                    Db.AddParameter("@Type" + paramIndex, data["Type" + l]);
                    Db.AddParameter("@StepName" + paramIndex, Convert.ToString(temp["StepName"]));
                    Db.AddParameter("@ElyID" + paramIndex, Convert.ToString(temp["ElyID"]));
                    Db.AddParameter("@AuditType" + paramIndex, temp["AuditType"]);
                    Db.AddParameter("@RowIndex" + paramIndex, temp["__rowIndex"]);
                    // Level is the literal l, the Sort column takes the client's __rowIndex, and
                    // the StepID column takes the computed sort.
                    string stepValues = string.Format("(@SetID,@Type{0},{1},@StepName{0},@ElyID{0},@AuditType{0},@RowIndex{0},{2}),", paramIndex, l, sort);

                    sb.Append(stepValues);
                    count++;
                }
            }
            // Cuts the trailing comma after the last VALUES row; at least one step is expected.
            sb = new StringBuilder(sb.ToString().Substring(0, sb.Length - 1));
            // Returns the id/detailid pairs and then empties the temp table.
            sb.Append("  SELECT * FROM #temptable Order BY ID DELETE #temptable ");
            IHashObjectList insertedIds = Db.Select(sb.ToString());
            // Walks the steps in the same order as the insert, so the n-th step takes the detailid
            // recorded under id n and keeps it as temp["ID"] for SaveStepReason.
            int detailNo = 1;
            for (int l = 1; l <= 5; l++)
            {
                string li = "detail" + l;
                if (!data.ContainsKey(li))
                {
                    break;
                }
                foreach (IHashObject temp in ((object[])data[li]))
                {
                    foreach (IHashObject inserted in insertedIds)
                    {
                        if (inserted["id"].ToString() == detailNo.ToString())
                        {
                            temp["ID"] = inserted["detailid"];
                            break;
                        }
                    }
                    detailNo++;
                }
            }
        }

        private void SaveStepReason(IHashObject data, DbHelper Db)
        {
            int paramIndex = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO dbo.SS_AuditStepReason( SetDID, ItemsID, Value ) VALUES ");
            for (int l = 1; l <= 5; l++)
            {
                string li = "detail" + l;
                if (!data.ContainsKey(li))
                {
                    break;
                }
                foreach (IHashObject temp in ((object[])data[li]))
                {
                    // Each step's reasons come from the ReasonData sent back by the page, and are
                    // tied to the step through the ID that SaveDetail just assigned.
                    foreach (IHashObject reason in (object[])temp["ReasonData"])
                    {
                        paramIndex++;
                        Db.AddParameter("@SetDID" + paramIndex, temp["ID"]);
                        Db.AddParameter("@ItemsID" + paramIndex, reason["ItemsID"]);
                        // A null Value is stored as an empty string.
                        Db.AddParameter("@Value" + paramIndex, Convert.ToString(reason["Value"]));
                        string reasonValues = string.Format("(@SetDID{0},@ItemsID{0},@Value{0}),", paramIndex);
                        sb.Append(reasonValues);
                    }
                }
            }
            // Cuts the trailing comma after the last row; at least one reason is expected.
            Db.ExecuteNonQuerySQL(sb.ToString().Substring(0, sb.Length - 1));
        }

    }
}
