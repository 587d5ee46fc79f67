/*
 * Saves per-bill custom field settings in SS_BillDefinedSet and then copies show flags onto
 * related bill types. SaveData updates the display name, show flag and required flag for each
 * model, matched by BillType, DefinedType and DefinedName. It then calls UpdateOtherData, which
 * runs one batch that recomputes IsShow for several target bill types from counts over source bill
 * types. SaveDropDownData updates only the drop-down item list of one field. Both save methods
 * turn any exception into a failed result with a message instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Script;
using StructureMap;
using D9.Interface.Model;
using D9.Model.SysSet;
namespace D9.DAL.SysSet
{
    public class BillDefinedSetDAL : DALParent
    {
        public BillDefinedSetDAL(Task task)
            : base(task)
        {
        }
       
        /// <summary>
        /// 保存单据自定义字段数据
        /// </summary>
        /// <param name="BillDefinedSetList"></param>
        /// <returns></returns>
        public IResultData SaveData(List<BillDefinedSetModel> BillDefinedSetList)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            // One parameterized statement serves every model; the six parameters are added again
            // before each execution.
            string strSql = "UPDATE dbo.SS_BillDefinedSet SET DisplayName=@DisplayName,IsShow=@IsShow,IsRequired=@IsRequired WHERE BillType=@BillType AND DefinedType=@DefinedType AND DefinedName=@DefinedName";
            try
            {
                // Rows are updated one at a time, and an exception on any row skips the rest and
                // UpdateOtherData. This method opens no transaction, so whether earlier rows are
                // undone depends on the task it was given.
                foreach (var model in BillDefinedSetList)
                {
                    Db.AddParameter("@DisplayName", model.DisplayName);
                    Db.AddParameter("@IsShow", model.IsShow);
                    Db.AddParameter("@IsRequired", model.IsRequired);
                    Db.AddParameter("@BillType", model.BillType);
                    Db.AddParameter("@DefinedType", model.DefinedType);
                    Db.AddParameter("@DefinedName", model.DefinedName);
                    Db.ExecuteNonQuerySQL(strSql);
                }
                // Related bill types are recomputed only after every row update succeeded, so the
                // counts read the new IsShow values.
                UpdateOtherData(BillDefinedSetList);
                resultData.IsSuccess = true;
            }
            catch (Exception)
            {
                // The message goes back in CustomData; the exception itself is discarded.
                resultData.CustomData = "单据自定义设置失败！";
                resultData.IsSuccess = false;
            }
            return resultData;
        }

        /// <summary>
        /// 保存单据自定义下拉选项值
        /// </summary>
        /// <param name="BillDefinedSet"></param>
        /// <returns></returns>
        public IResultData SaveDropDownData(BillDefinedSetModel BillDefinedSet)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();

            // Only DropDownItems changes. The row is found by the same three-column key as in
            // SaveData, and no related bill types are refreshed.
            string strSql = "UPDATE dbo.SS_BillDefinedSet SET DropDownItems=@DropDownItems WHERE BillType=@BillType AND DefinedType=@DefinedType AND DefinedName=@DefinedName";
            try
            {
                Db.AddParameter("@DropDownItems", BillDefinedSet.DropDownItems);
                Db.AddParameter("@BillType", BillDefinedSet.BillType);
                Db.AddParameter("@DefinedType", BillDefinedSet.DefinedType);
                Db.AddParameter("@DefinedName", BillDefinedSet.DefinedName);
                Db.ExecuteNonQuerySQL(strSql);
                resultData.IsSuccess = true;
            }
            catch (Exception)
            {
                resultData.CustomData = "单据自定义下拉选项设置失败！";
                resultData.IsSuccess = false;
            }
            return resultData;

        }

        /// <summary>
        /// 修改其它关联单据的必录和显示属性
        /// </summary>
        public void UpdateOtherData(List<BillDefinedSetModel> BillDefinedSetList)
        {
            // Each statement sets a target row's IsShow to SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1
            // END), the number of source rows that show the same DefinedDataField. Target rows
            // with no matching source field are left alone by the INNER JOIN. Here the sources are
            // bill types 101 and 102 and the targets are 507 and 1003, once for DefinedType 0 and
            // once for 1. UNION drops duplicate (field, IsShow) pairs: a field shown in both 101
            // and 102 counts 1, shown in one and hidden in the other also gives 1, and hidden in
            // both gives 0.
            string ProductIsShow = " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN " +
                                    " ( SELECT a.DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow  FROM (" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=101 AND DefinedType=0" +
                                    " UNION" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=102 AND DefinedType=0) a" +
                                    " GROUP BY a.DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                    " WHERE s.BillType in (507,1003) " +
                                    " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN " +
                                    " ( SELECT a.DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow  FROM (" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=101 AND DefinedType=1" +
                                    " UNION" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=102 AND DefinedType=1) a" +
                                    " GROUP BY a.DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                    " WHERE s.BillType in (507,1003) ";
            // Same shape as above, with sources 201 and 202 and targets 508 and 2003. Targets are
            // matched on DefinedDataField alone, not on DefinedType, so where a field appears
            // among both DefinedType 0 and DefinedType 1 sources, the second statement's count is
            // the one left.
            string spIsShow = " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN " +
                                    " ( SELECT a.DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow  FROM (" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=201 AND DefinedType=0" +
                                    " UNION" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=202 AND DefinedType=0) a" +
                                    " GROUP BY a.DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                    " WHERE s.BillType in (508,2003) " +
                                    " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN " +
                                    " ( SELECT a.DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow  FROM (" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=201 AND DefinedType=1" +
                                    " UNION" +
                                    " SELECT DefinedDataField,IsShow FROM SS_BillDefinedSet WHERE BillType=202 AND DefinedType=1) a" +
                                    " GROUP BY a.DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                    " WHERE s.BillType in (508,2003) ";
            // The count spans every other bill type, per DefinedType, leaving out the 9001 to 9003
            // rows being updated.
            string PrjIsShow = " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (" +
                                    " SELECT DefinedType,DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet" +
                                    " WHERE BillType NOT IN (9001,9002,9003)" +
                                    " GROUP BY DefinedType,DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField AND b.DefinedType = s.DefinedType " +
                                    " WHERE s.BillType in (9001,9002,9003) ";
            // Without UNION every source row counts: a field shown in three rows of bill type 200
            // yields 3. That count is written to bill types 2001 and 2002, first from DefinedType
            // 0 sources, then from DefinedType 1.
            string PrjGatherdOrdIsShow = " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (" +
                                   " SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet WHERE BillType=200 AND DefinedType=0 GROUP BY DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                   " WHERE s.BillType in (2001,2002)  " +
                                        " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (" +
                                   " SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet WHERE BillType=200 AND DefinedType=1 GROUP BY DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                   " WHERE s.BillType in (2001,2002)  ";
            // Same pattern, with source bill type 100 and targets 1001 and 1002.
            string ProfileIsShow = " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (" +
                                   " SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet WHERE BillType=100 AND DefinedType=0 GROUP BY DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                   " WHERE s.BillType in (1001,1002)  " +
                                        " UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (" +
                                    " SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet WHERE BillType=100 AND DefinedType=1 GROUP BY DefinedDataField) b ON  b.DefinedDataField = s.DefinedDataField " +
                                     " WHERE s.BillType in (1001,1002) ";
            // Twelve listed source bill types are pooled, so the value written is how many of
            // their rows show the field; the targets are 3001 and 3002, for DefinedType 0 and then
            // 1.
            string BillModule = @"UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (
                                   SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet
                                   WHERE BillType IN(101,102,201,202,301,302,303,304,305,306,309,310) AND DefinedType=0
                                   GROUP BY DefinedDataField)  b ON  b.DefinedDataField = s.DefinedDataField 
                                    WHERE s.BillType in (3001,3002) 
                                    UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (
                                   SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet
                                   WHERE BillType IN(101,102,201,202,301,302,303,304,305,306,309,310) AND DefinedType=1
                                   GROUP BY DefinedDataField)  b ON  b.DefinedDataField = s.DefinedDataField 
                                    WHERE s.BillType in (3001,3002) ";

            // Only DefinedType 0 sources are counted here, from eight bill types, for targets 4001
            // and 4002; no DefinedType 1 statement follows.
            string CuttingBill = @"UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (
                                   SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet
                                   WHERE BillType IN(101,102,201,202,401,402,404,405) AND DefinedType=0
                                   GROUP BY DefinedDataField)  b ON  b.DefinedDataField = s.DefinedDataField 
                                    WHERE s.BillType in (4001,4002) ";
            // Four source bill types feed target 4003, for both DefinedType 0 and DefinedType 1.
            string BillCutting = @"UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (
                                   SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet
                                   WHERE BillType IN(101,102,201,202) AND DefinedType=0
                                   GROUP BY DefinedDataField)  b ON  b.DefinedDataField = s.DefinedDataField 
                                    WHERE s.BillType in (4003) 
                                 UPDATE SS_BillDefinedSet SET IsShow=b.IsShow  FROM SS_BillDefinedSet s INNER JOIN (
                                   SELECT DefinedDataField,SUM(CASE IsShow WHEN 0 THEN 0 ELSE 1 END) AS IsShow FROM SS_BillDefinedSet
                                   WHERE BillType IN(101,102,201,202) AND DefinedType=1
                                   GROUP BY DefinedDataField)  b ON  b.DefinedDataField = s.DefinedDataField 
                                    WHERE s.BillType in (4003)";

            // All statements go to the database as one batch in this order, so later statements
            // see IsShow values changed by earlier ones. For example, PrjIsShow counts over every
            // bill type outside 9001 to 9003, including 507, 1003, 508 and 2003 just recomputed.
            // Targets such as 2001, 1001, 3001, 4001 and 4003 are set after it, so PrjIsShow
            // counts them with their earlier values.
            Db.ExecuteNonQuerySQL(ProductIsShow + spIsShow + PrjIsShow +PrjGatherdOrdIsShow + ProfileIsShow
                + BillModule + CuttingBill + BillCutting);
        }
    }
}
