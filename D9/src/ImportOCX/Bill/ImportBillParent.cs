/*
 * Provides the shared import flow for one bill type. DoImport enforces the trial limit, groups
 * spreadsheet rows into bills with DataAssembly, then validates each bill through DataProcess and
 * posts it with Save. Validation runs header checks in BillProcess and per-row checks in
 * DetailProcess, both through the BillDataCheck held in check, and writes the resolved IDs and
 * names back onto the bill. Subclasses add lookups by overriding GetBillBaseType and
 * GetDetailBaseType, or they replace any virtual step. resultData ends up with one entry per
 * spreadsheet row, in order, which is how Row indexes into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using D9.Model;
using D9.Model.Bill;
using System.Reflection;
using Galbenia.Task;
using D9.BLL;
using D9.DAL;
using D9.DAL.Bill;
using D9.Interface.BLL;
using D9.BLL.Bill;
using D9.Model.BaseInfo;
using D9.Common;
using System.Data;
using D9.Interface;
using StructureMap;
using D9.ApiUtils.Utils;
using D9.Interface.Model;
using System.Data.SqlClient;
using D9.Model.SysSet;

namespace D9.ImportOCX.Bill
{
    /// <summary>
    /// IBillModel and IBillDetail are type parameters here, and the bill type must expose a Details
    /// list of IBillDetail.
    /// </summary>
    public class ImportBillParent<IBillModel, IBillDetail> : IImportBill
        where IBillModel : D9.Model.Bill.BillModel<IBillDetail>  //单据实体类型
        where IBillDetail : D9.Model.Bill.BillDetail//单据实体单据体
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        BillType BillType;

        /// <summary>
        /// Rebuilt for every bill inside DoImport with that bill's DbHelper and read by the
        /// validation steps, so those steps must run only after it is set.
        /// </summary>
        public BillDataCheck check;

        /// <summary>
        /// 处理导入的具体方法
        /// </summary>
        /// <param name="ExcelData"></param>
        /// <param name="resultData"></param>
        /// <param name="connectData"></param>
        public virtual void DoImport(BillType billType, HashObjectList ExcelData, ref List<ImportResult> resultData, ConnectData connectData, ConfigInfo inConfigInfo)
        {
            ApiLogs.Debug("doImportData");
            //内部包含业务数据处理以及插入数据
            bool iftrial = false;

            // Trial status is read from the master database by account-set name, while the bill
            // count below comes from the import target's database.
            using (Task db = new Task(LoadDataAccess.GetConnection("d9master")))
            {
                BillPostDAL trialdal = new BillPostDAL();
                trialdal.Db = db;
                iftrial = trialdal.IfTrialVersion(SessionManager.ZTName, db);
            }

            //验证试用版最大单据数
            using (Task ts = new Task(connectData.ConnectionString))
            {
                BillPostDAL trialdals = new BillPostDAL();
                trialdals.Db = ts;
                // A trial account set that already holds 200 or more bills is refused before any
                // row is processed.
                if (iftrial && trialdals.GetBillCount() >= 200)
                {
                    throw new Exception("试用版只能导入200张单据！");
                }
            }
            BillType = billType;
            List<IBillModel> Bills = DataAssembly.AssemblyBills<IBillModel, IBillDetail>(ExcelData, billType, connectData);

            ApiLogs.Debug(Bills.Count);

            BillParentBLL BillBLL = new BillParentBLL();

            // The multi-warehouse setting for this bill type is stored on inConfigInfo before
            // validation, so overridden steps can read it.
            inConfigInfo.UseMultiWhs = BillBLL.GetBillUseMultiWhs(((int)billType).ToString());
            int Row = 0;//处理到第几行数据,结果集需要和responsedata一致
            foreach (var bill in Bills)
            {
                // Each bill gets its own DbHelper, which is disposed before saving; Save then
                // opens its own Task.
                using (DbHelper dbHelper = ImportUtils.CreateDbHelper(connectData))
                {
                    //检查初始化
                    check = new BillDataCheck(dbHelper, (int)billType);
                    ApiLogs.Debug("元数据处理");
                    //数据处理
                    if (!DataProcess(dbHelper, bill, resultData, connectData, Row, inConfigInfo))
                    {
                        // DataProcess has already recorded the rows of a failed bill, so Row just
                        // skips past them. For example, bills of 3 rows and 2 rows start at Row 0
                        // and Row 3.
                        Row += bill.Details.Count;
                        continue;
                    }
                }

                //处理完成保存数据
                ApiLogs.Debug("保存数据");
                string re = "";
                if (Save(bill, connectData, out re) == false)
                {
                    // A save failure is reported on the bill's first row only, and the posting
                    // message overwrites that row's validation message.
                    resultData[Row].returnid = -2;
                    resultData[Row].errmsg = re;
                    //如果当前单据保存失败，需要把结果集都偏移到下一张表头的开始
                    Row += bill.Details.Count;

                    continue;
                }
                ApiLogs.Debug("保存数据wc");
                // On success, every row of the bill has its message cleared, including any text
                // merged into the header entry.
                for (int i = Row; i < Row + bill.Details.Count; i++)
                {
                    resultData[i].errmsg = string.Empty; //返回成功清空错误信息
                }
                Row += bill.Details.Count;
            }
        }

        /// <summary>
        /// 数据处理，验证数据
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="resultData"></param>
        /// <param name="connectData"></param>
        public virtual bool DataProcess(DbHelper dbHelper, IBillModel bill, List<ImportResult> resultData, ConnectData connectData, int RowID, ConfigInfo inConfigInfo)
        {
            // result turns true when any detail fails, and the method returns its negation, so a
            // return of true means the whole bill passed.
            bool result = false;//验证结果

            ImportResult mResult = null;//单次验证的结果对象

            mResult = BillProcess(bill, dbHelper, RowID, inConfigInfo);

            resultData.Add(mResult);//添加结果集

            // A failed header still adds one placeholder for each remaining row, numbered from
            // RowID+1 on, so the bill fills as many entries as it has details; the detail checks
            // are then skipped.
            if (mResult.returnid != 0)
            {
                for (int i = 1; i < bill.Details.Count; i++)
                {
                    //添加空结果
                    resultData.Add(new ImportResult { rowid = RowID + i, returnid = 0, errmsg = " " });
                }
                return false;
            }
            int tempIndex = RowID;//行数偏移
            foreach (var detail in bill.Details)//循环明细验证
            {
                mResult = DetailProcess(bill, detail, dbHelper, tempIndex++, inConfigInfo);

                // The first detail shares the header's rowid, so its outcome is appended to the
                // header entry's message instead of adding a new entry; later details add their
                // own entries.
                if (mResult.rowid == RowID)
                {
                    //来源于表头行的提示信息
                    var tempHeadResult = resultData[resultData.Count - 1];
                    tempHeadResult.errmsg += string.Format("明细验证{0}：{1}", mResult.returnid == 0 ? "成功" : "失败", mResult.returnid == 0 ? string.Empty : mResult.errmsg);
                }
                else
                {
                    resultData.Add(mResult);
                }
                //如果有一条验证失败，那么单据整体是失败的
                if (mResult.returnid != 0)
                {
                    result = true;
                }
            }
            return result == false;
        }

        /// <summary>
        /// 单据业务处理
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="db"></param>
        /// <param name="RowID"></param>
        /// <returns></returns>
        public virtual ImportResult BillProcess(IBillModel bill, DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            string result = null;
            // The checks run in order, and the first failure returns returnid -2: date present,
            // date valid, handler code present and found, department code present and found, then
            // the lookups the subclass selects.
            if (bill.DataNullOrEmpty)//没有映射到表头列
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "业务日期不能为空!" };
            }

            result = check.BillDateCheck(bill.BillDate);
            if (result != null)//验证不通过 返回不通过信息
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = result };
            }

            //经手人处理
            if (string.IsNullOrEmpty(bill.ElyCode))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "经手人编码不能为空!" };
            }
            // On success, ETypeCheck fills ElyID and ElyName directly on the bill through out
            // parameters bound to its fields.
            result = check.ETypeCheck(bill.ElyCode, out bill.ElyID, out bill.ElyName);

            if (result != null)//验证不通过 返回不通过信息
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = result };
            }


            if (string.IsNullOrEmpty(bill.DeptCode))
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = "部门编码不能为空!" };
            }
            result = check.DTypeCheck(bill.DeptCode, out bill.DeptID);

            if (result != null)//验证不通过 返回不通过信息
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = result };
            }

            result = BillBaseCheck(GetBillBaseType(), bill);

            if (result != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = result };
            }

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "表头验证通过！" };
        }

        public virtual BaseInfoType GetBillBaseType()
        {
            return BaseInfoType.None;
        }

        /// <summary>
        /// BTypeCode is looked up, and BTypeID and BTypeName written back, only when the flags
        /// include Btype; with the default None, nothing is checked.
        /// </summary>
        private string BillBaseCheck(BaseInfoType value, IBillModel bill)
        {
            string result = null;//验证结果

            if ((value & BaseInfoType.Btype) == BaseInfoType.Btype) //往来
            {
                int mID = 0;
                string mName = string.Empty;
                result = check.BTypeCheck(GetValue(bill, "BTypeCode").ToString(), out mID, out mName);
                if (!String.IsNullOrEmpty(result))
                {
                    return result;
                }
                SetValue(bill, "BTypeID", mID);
                SetValue(bill, "BTypeName", mName);
            }
            return null;
        }
        //取值
        private object GetValue<T>(T obj, string Field)
        {
            // The field is looked up on the type argument T, so a name that T lacks throws instead
            // of returning null.
            FieldInfo fieldinfo = typeof(T).GetField(Field);
            if (fieldinfo == null) { throw new Exception("Model无指定字段"); }
            return fieldinfo.GetValue(obj);
        }
        //赋值
        private void SetValue<T>(T obj, string Field, object value)
        {
            FieldInfo fieldinfo = typeof(T).GetField(Field);
            if (fieldinfo == null) { throw new Exception("Model无指定字段"); }
            fieldinfo.SetValue(obj, value);
        }

        /// <summary>
        /// 单据体业务
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        public virtual ImportResult DetailProcess(IBillModel bill, IBillDetail detail, DbHelper db, int RowID, ConfigInfo inConfigInfo)
        {
            string result = null;

            // When the detail type derives from GoodsBillDetail, GoodsNo is always resolved into
            // GoodsID and GoodsName. This happens before the optional Ptype lookup, which then
            // repeats the same lookup.
            if (typeof(GoodsBillDetail).IsAssignableFrom(typeof(IBillDetail)))//继承的单据体类型
            {
                GoodsBillDetail goodDetail = detail as GoodsBillDetail;

                //商品档案验证
                result = check.PTypeCheck(goodDetail.GoodsNo, out goodDetail.GoodsID, out goodDetail.GoodsName);
                if (result != null)//验证不通过 返回不通过信息
                {
                    return new ImportResult { rowid = RowID, returnid = -2, errmsg = result };
                }
            }

            result = DetailBaseCheck(GetDetailBaseType(), detail);

            if (result != null)
            {
                return new ImportResult { rowid = RowID, returnid = -2, errmsg = result };
            }

            return new ImportResult { rowid = RowID, returnid = 0, errmsg = "验证通过！" };
        }

        /// <summary>
        /// Mirrors BillBaseCheck for details: with Ptype, GoodsNo is resolved into GoodsID and
        /// GoodsName by reflection.
        /// </summary>
        private string DetailBaseCheck(BaseInfoType value, IBillDetail detail)
        {
            string result = null;//验证结果

            if ((value & BaseInfoType.Ptype) == BaseInfoType.Ptype) //商品
            {
                int mID = 0;
                string mName = string.Empty;
                result = check.PTypeCheck(GetValue(detail, "GoodsNo").ToString(), out mID, out mName);
                if (!String.IsNullOrEmpty(result))
                {
                    return result;
                }
                SetValue(detail, "GoodsID", mID);
                SetValue(detail, "GoodsName", mName);
            }

            return null;
        }

        public virtual BaseInfoType GetDetailBaseType()
        {
            return BaseInfoType.None;
        }
        /// <summary>
        /// RE包含错误信息
        /// </summary>
        /// <param name="bill"></param>
        /// <param name="connectData"></param>
        /// <returns></returns>
        bool Save(IBillModel bill, ConnectData connectData, out string re)
        {
            using (Task task = new Task(connectData.ConnectionString))
            {
                // The posting implementation is chosen from the BillType field that DoImport sets,
                // so Save depends on DoImport having run.
                IPostBill<IBillModel> postBillBLL = BillPostManager.CreateInstall<IBillModel>(BillType);

                bill.OSDBName = connectData.DefaultDatabase;

                IResultData<object, object> Result = (IResultData<object, object>)postBillBLL.PostForOS(bill, task);

                ApiLogs.Debug(((IDictionary<string, object>)Result.CustomData)["msg"]);

                // The message stored under the CustomData key msg is returned in re whether or not
                // the post succeeded; IsSuccess alone decides the return value.
                re = ((IDictionary<string, object>)Result.CustomData)["msg"].ToString();

                return Result.IsSuccess;
            }
        }
    }


}
