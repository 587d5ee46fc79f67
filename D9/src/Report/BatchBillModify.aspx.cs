/*
 * Applies one chosen field change to a batch of bills through a web method. ModifyBill reads the
 * bill list and the field name from the request and stops early when no field is named or the
 * account set is frozen. For each bill it finds the bill's header table through PD_BillType,
 * checks the bill exists and is not red-reversed, then writes the new value to the header table,
 * the PD_ListTable row, or the SS_BillIndexDefined custom-field row. Per-bill problems are
 * collected as messages and the loop moves on, so one result reports the whole batch.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using D9.SQLMapper;
using D9.UserDefined;
using StructureMap;

namespace D9.Report
{
    [Galbenia.Web.Script.NeedLogin]
    public class BatchBillModify : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Request keys read: Data (bill list), FieldName, and whichever of DateEdit, TextEdit,
        /// NumberEdit, ElyID or DeptID the chosen field uses. IsSuccess is true only when every
        /// bill passed; CustomData always carries the user-facing message.
        /// </summary>
        [WebMethod]
        public IResultData ModifyBill(IHashObject data)
        {
            var result = ObjectFactory.GetInstance<IResultData>();
            var BillList = data.GetValue<object[]>("Data");
            var FieldName = data.GetValue<string>("FieldName", "");

            // An empty or blank field name returns before any database work, so nothing in the
            // batch is touched.
            if (string.IsNullOrWhiteSpace(FieldName))
            {
                result.CustomData = "请选择要修改的字段！";
                result.IsSuccess = false;
                return result;
            }

            // Used only when building the custom-field UPDATE, to turn a request field name into
            // its SS_BillIndexDefined column; the switch below matches FieldName directly and
            // never reads this map. A custom field name missing here makes the lookup throw, which
            // the outer catch turns into a batch-level failure.
            var FieldMapping = new Dictionary<string, string>
            { {"BillDate","BillDate"},{"Summary","Summary"},{"Description","Description"},{"Employee","ElyID"},{"Department","DeptID"},
              {"IndexTaxtDefined1","TaxtDefined1"},{"IndexTaxtDefined2","TaxtDefined2"},{"IndexTaxtDefined3","TaxtDefined3"},{"IndexTaxtDefined4","TaxtDefined4"},{"IndexTaxtDefined5","TaxtDefined5"},
              {"IndexTaxtDefined6","TaxtDefined6"},{"IndexTaxtDefined7","TaxtDefined7"},{"IndexTaxtDefined8","TaxtDefined8"},{"IndexTaxtDefined9","TaxtDefined9"},{"IndexTaxtDefined10","TaxtDefined10"},
              {"IndexNumberDefined1","NumberDefined1"},{"IndexNumberDefined2","NumberDefined2"},{"IndexNumberDefined3","NumberDefined3"},{"IndexNumberDefined4","NumberDefined4"},{"IndexNumberDefined5","NumberDefined5"},
              { "IndexDateDefined1","DateDefined1"},{"IndexDateDefined2","DateDefined2"},{"IndexDateDefined3","DateDefined3"}
            };


            // SuccessBillNos holds bill numbers but only its count is reported; ErrorBillNos holds
            // ready-made messages, one per failed bill, that are joined into the final text.
            List<string> SuccessBillNos = new List<string>();
            List<string> ErrorBillNos = new List<string>();
            // One connection serves every bill in the batch, and parameters are added again before
            // each statement that needs them.
            using (var Db = new Task(SessionManager.ConnectionString))
            {
                //当前帐套冻结，不允许修改单据
                var frozenValue = Db.ExecuteIntSQL("select top 1 frozen from d9ztinfo");
                // Only a value of exactly 1 blocks the batch; any other value lets it continue.
                if (frozenValue == 1)
                {
                    result.CustomData = "当前帐套已经被冻结，不能修改单据！";
                    result.IsSuccess = false;
                    return result;
                }

                // Everything from here, including a null Data list, a missing BillCode key or an
                // unknown custom field, is caught below; an exception ends the whole loop, and the
                // reply then gives the exception text instead of per-bill counts.
                try
                {
                    //循环更新特定字段，内容
                    foreach (var billData in BillList)
                    {
                        // Each entry must arrive as a dictionary with BillNo and BillTypeID;
                        // anything else adds a generic error and the loop goes to the next entry.
                        var BillInfo = billData as IDictionary<string, object>;
                        if (BillInfo == null || !BillInfo.ContainsKey("BillNo")|| !BillInfo.ContainsKey("BillTypeID"))
                        {
                            ErrorBillNos.Add("数据格式不正确");
                            continue;
                        }


                        var BillNo = Convert.ToInt32(BillInfo["BillNo"]);
                        // BillCode is not part of the key check above, so an entry without it
                        // throws and ends the batch through the catch block.
                        var BillCode = BillInfo["BillCode"].ToString();
                        var BillType = Convert.ToInt32(BillInfo["BillTypeID"]);

                        Db.AddParameter("@BillType", BillType);
                        var tableInfo = Db.ExecuteFirstRowSQL("SELECT BillTable,BillDetail,InOutType FROM dbo.PD_BillType WHERE BillTypeID=@BillType");
                        if (tableInfo == null)
                        {
                            ErrorBillNos.Add(string.Format("单据类型 {0} 不存在", BillType));
                            continue;
                        }

                        // The first selected column names the bill's header table; it is formatted
                        // into the SQL text below because a table name cannot be passed as a
                        // parameter.
                        var BillTable = tableInfo[0].ToString();


                        Db.AddParameter("@BillNo", BillNo);
                        var billExist = Db.Select(string.Format("SELECT TOP 1 Red FROM {0} WHERE BillNo=@BillNo", BillTable));
                        //单据不存在
                        if (billExist == null || billExist.Count <= 0)
                        {
                            ErrorBillNos.Add(string.Format("单据 {0} 不存在", BillCode));
                            continue;
                        }
                        //使用红字功能冲的单据不允许修改
                        if (billExist[0].GetValue<int>("Red", 0) != 0)
                        {
                            ErrorBillNos.Add(string.Format("单据 {0} 已被红字反冲", BillCode));
                            continue;
                        }

                        //更新单据数据
                        string updateBillSet = "";
                        string updateListSet = "";
                        // Only the five plain fields are handled here; custom-field names match no
                        // case, leave both SET strings empty and are handled further down.
                        switch (FieldName)
                        {
                            //单据日期
                            case "BillDate":
                                {
                                    // If DateEdit is missing, both SET strings stay empty, no
                                    // update runs, and the bill still lands in the success list
                                    // unchanged.
                                    if (data.ContainsKey("DateEdit"))
                                    {
                                        Db.AddParameter("@BillDate", data["DateEdit"]);
                                        //不能小于本期开始日期
                                        var Count = Db.ExecuteIntSQL("Select Count(1) from Ss_MonthProc Where Name='本期' and StartDate>@BillDate");
                                        // The query counts the current-period row whose start date
                                        // is later than the new date; a count of 1 means the new
                                        // date falls before the period start, so this bill is
                                        // refused while the rest continue.
                                        if (Count == 1)
                                        {
                                            ErrorBillNos.Add(string.Format("单据 {0} 修改后日期小于本期开始日期", BillCode));
                                            continue;
                                        }
                                        // A date change is written to both the header table and
                                        // PD_ListTable, while Summary and Description below only
                                        // touch the header table.
                                        updateBillSet = string.Format("BillDate=@BillDate");
                                        updateListSet = string.Format("BillDate=@BillDate");

                                    }
                                }
                                break;
                            //摘要
                            case "Summary":
                                {
                                    if (data.ContainsKey("TextEdit"))
                                    {
                                        Db.AddParameter("@Summary", data["TextEdit"]);
                                        updateBillSet = string.Format("Summary=@Summary");
                                    }
                                }
                                break;

                            //备注
                            case "Description":
                                {
                                    if (data.ContainsKey("TextEdit"))
                                    {
                                        Db.AddParameter("@Description", data["TextEdit"]);
                                        updateBillSet = string.Format("Description=@Description");
                                    }
                                }
                                break;

                            //业务员
                            case "Employee":
                                {
                                    if (data.ContainsKey("ElyID"))
                                    {
                                        // ElyID and DeptID are not bound here; their parameters
                                        // are added just before each UPDATE runs, read from the
                                        // request with 0 as the default.
                                        updateBillSet = string.Format("ElyID=@ElyID");
                                        updateListSet = string.Format("ElyID=@ElyID");
                                    }
                                }
                                break;

                            //部门
                            case "Department":
                                {

                                    if (data.ContainsKey("DeptID"))
                                    {
                                        updateBillSet = string.Format("DeptID=@DeptID");
                                        updateListSet = string.Format("DeptID=@DeptID");

                                    }
                                }
                                break;

                        }

                        //更新单据表
                        if (!string.IsNullOrEmpty(updateBillSet))
                        {
                            // All five shared parameters are added whatever the chosen field, so
                            // the SET clause can name any of them; the header table comes from
                            // PD_BillType and the SET text from the switch.
                            string updateSql = "UPDATE {0} SET {1} WHERE BillNo=@BillNo";
                            Db.AddParameter("@BillNo", BillNo);
                            Db.AddParameter("@BillType", BillType);
                            Db.AddParameter("@BillDate", data.GetValue<string>("DateEdit", ""));
                            Db.AddParameter("@ElyID", data.GetValue<int>("ElyID", 0));
                            Db.AddParameter("@DeptID", data.GetValue<int>("DeptID", 0));
                            var count = Db.ExecuteNonQuerySQL(string.Format(updateSql, BillTable, updateBillSet));

                            // Only -1 counts as failure; a result of 0, meaning no row matched,
                            // still lets the bill continue toward success.
                            if (count == -1)
                            {
                                ErrorBillNos.Add(string.Format("单据 {0} 修改失败", BillCode));
                                continue;
                            }
                        }


                        //更新列表表
                        if (!string.IsNullOrEmpty(updateListSet))
                        {
                            // Rows in PD_ListTable are matched on both bill number and bill type,
                            // unlike the header table, which is matched on BillNo alone.
                            string updateSql = "UPDATE dbo.PD_ListTable SET {0} WHERE BillNo=@BillNo AND BillTypeID=@BillType";
                            Db.AddParameter("@BillNo", BillNo);
                            Db.AddParameter("@BillType", BillType);
                            Db.AddParameter("@BillDate", data.GetValue<string>("DateEdit", ""));
                            Db.AddParameter("@ElyID", data.GetValue<int>("ElyID", 0));
                            Db.AddParameter("@DeptID", data.GetValue<int>("DeptID", 0));
                            var count = Db.ExecuteNonQuerySQL(string.Format(updateSql, updateListSet));

                            if (count == -1)
                            {
                                ErrorBillNos.Add(string.Format("单据 {0} 列表表更新失败", BillCode));
                                continue;
                            }
                        }

                        //自定义字段
                        if (FieldName.StartsWith("IndexTaxtDefined")
                            || FieldName.StartsWith("IndexNumberDefined")
                            || FieldName.StartsWith("IndexDateDefined"))
                        {
                            // When the bill type has no custom fields defined, nothing is written
                            // and the bill is still counted as a success.
                            var defined = new BillDefinedInitialize().GetUserDefine(BillType);
                            if (defined.Count > 0)
                            {
                                Db.AddParameter("@BillType", BillType);
                                Db.AddParameter("@BillNo", BillNo);

                                //记录存在，更新对应的记录
                                if (Db.ExecuteFirstRowSQL("SELECT 1 FROM dbo.SS_BillIndexDefined WHERE BillType=@BillType AND BillNo=@BillNo") != null)
                                {
                                    // The custom-field row for this bill already exists, so only
                                    // the mapped column is overwritten with @EditStr.
                                    var updateBillDefined = string.Format("update SS_BillIndexDefined SET {0} = @EditStr WHERE BillType=@BillType AND BillNo=@BillNo ", FieldMapping[FieldName]);
                                    Db.AddParameter("@BillType", BillType);
                                    Db.AddParameter("@BillNo", BillNo);
                                    //文本类型的自定义字段
                                    if (FieldName.StartsWith("IndexTaxtDefined"))
                                    {
                                        Db.AddParameter("@EditStr", data.GetValue<string>("TextEdit"));
                                    }

                                    //数值类型的自定义字段
                                    if (FieldName.StartsWith("IndexNumberDefined"))
                                    {
                                        Db.AddParameter("@EditStr", data.GetValue<decimal>("NumberEdit", 0));
                                    }

                                    //时间类型的自定义字段
                                    if (FieldName.StartsWith("IndexDateDefined"))
                                    {
                                        Db.AddParameter("@EditStr", data.GetValue<string>("DateEdit"));
                                    }

                                    if (Db.ExecuteNonQuerySQL(updateBillDefined) == -1)
                                    {
                                        ErrorBillNos.Add(string.Format("单据 {0} 自定义字段修改失败", BillCode));
                                        continue;
                                    }

                                }
                                //不存在，先插入一个默认空记录
                                else
                                {
                                    // No custom-field row exists yet, so a full row is inserted
                                    // with only the chosen column taking the request value. For
                                    // IndexNumberDefined2 the 30 columns are BillType, BillNo,
                                    // TaxtDefined1..15 as NULL, NumberDefined1 as 0,
                                    // NumberDefined2 as @NumberDefined2, NumberDefined3..10 as 0
                                    // and DateDefined1..3 as NULL.
                                    var columns = new List<string> { "BillType", "BillNo" };
                                    var values = new List<string> { "@BillType", "@BillNo" };
                                    for (int i = 1; i <= 15; i++)
                                    {
                                        var FieldName1 = string.Format("IndexTaxtDefined{0}", i);
                                        if (FieldName == FieldName1)
                                        {
                                            var paraName = string.Format("@TaxtDefined{0}", i);
                                            Db.AddParameter(paraName, data.GetValue<string>("TextEdit"));
                                            columns.Add(string.Format("TaxtDefined{0}", i));
                                            values.Add(paraName);
                                        }
                                        else
                                        {
                                            columns.Add(string.Format("TaxtDefined{0}", i));
                                            values.Add("NULL");
                                        }
                                    }

                                    for (int i = 1; i <= 10; i++)
                                    {
                                        var FieldName1 = string.Format("IndexNumberDefined{0}", i);
                                        if (FieldName == FieldName1)
                                        {
                                            var paraName = string.Format("@NumberDefined{0}", i);
                                            var value = data.GetValue<decimal>("NumberEdit", 0);
                                            //处理 -9999 类型的错误数据
                                            if (value.ToString() == "-9999")
                                            {
                                                value = 0M;
                                            }

                                            Db.AddParameter(paraName, value);
                                            columns.Add(string.Format("NumberDefined{0}", i));
                                            values.Add(paraName);
                                        }
                                        else
                                        {
                                            columns.Add(string.Format("NumberDefined{0}", i));
                                            values.Add("0");
                                        }
                                    }

                                    for (int i = 1; i <= 3; i++)
                                    {
                                        var FieldName1 = string.Format("IndexDateDefined{0}", i);
                                        if (FieldName == FieldName1)
                                        {
                                            var paraName = string.Format("@DateDefined{0}", i);
                                            Db.AddParameter(paraName, data.GetValue<string>("DateEdit"));
                                            columns.Add(string.Format("DateDefined{0}", i));
                                            values.Add(paraName);
                                        }
                                        else
                                        {
                                            columns.Add(string.Format("DateDefined{0}", i));
                                            values.Add("NULL");
                                        }
                                    }


                                    // Column and value lists are built in step, so position n in
                                    // one always pairs with position n in the other.
                                    var sql = string.Format("INSERT INTO dbo.SS_BillIndexDefined({0}) VALUES({1})", string.Join(",", columns), string.Join(",", values));

                                    Db.AddParameter("@BillType", BillType);
                                    Db.AddParameter("@BillNo", BillNo);
                                    if (Db.ExecuteNonQuerySQL(sql) == -1)
                                    {
                                        ErrorBillNos.Add(string.Format("单据 {0} 自定义字段修改失败", BillCode));
                                        continue;
                                    }
                                }
                            }
                        }

                        // A bill reaches here only when no step above added an error and
                        // continued.
                        SuccessBillNos.Add(BillNo.ToString());
                    }


                    // Any single failure marks the whole call unsuccessful, even when other bills
                    // were changed.
                    if (ErrorBillNos.Count > 0)
                    {
                        result.IsSuccess = false;
                        // The message gives the success and failure counts, then a line break,
                        // then each error message on its own line indented by two spaces.
                        result.CustomData = string.Format("批量修改完成，成功 {0} 条，失败 {1} 条。失败单据：{2}  ",
                            SuccessBillNos.Count,
                            ErrorBillNos.Count,
                            Environment.NewLine) + string.Join(string.Format("{0}  ", Environment.NewLine), ErrorBillNos);
                    }
                    else
                    {
                        result.IsSuccess = true;
                        result.CustomData = string.Format("批量修改成功，共修改 {0} 条单据", SuccessBillNos.Count);
                    }
                }
                catch (Exception ex)
                {
                    result.IsSuccess = false;
                    result.CustomData = string.Format("批量修改发生异常：{0}", ex.Message);
                }
            }
            return result;
        }

    }
}
