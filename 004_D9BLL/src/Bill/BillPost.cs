using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.Bill;

namespace D9.BLL.Bill
{
    /// <summary>
    /// 单据保存过账基类：检查表头、明细 -> 在一个事务中保存表头、明细 -> 非草稿时过账
    /// </summary>
    /// <typeparam name="Tbill">单据模型</typeparam>
    /// <typeparam name="Tdetail">单据明细</typeparam>
    public abstract class BillPost<Tbill, Tdetail> : IPostBill<Tbill>
        where Tbill : BillModel<Tdetail>
        where Tdetail : BillDetail
    {
        #region 变量

        /// <summary>
        /// 当前保存过账的单据
        /// </summary>
        protected Tbill bill;

        /// <summary>
        /// 保存过账所用的数据库连接（整张单据一个事务）
        /// </summary>
        protected Task Db;

        /// <summary>
        /// 重新过账的时间，为空时按当前时间
        /// </summary>
        public string againPostTime = string.Empty;

        /// <summary>
        /// 过账失败的信息（Step、errCode、msg、ErrRows），放在返回结果的 CustomData 中
        /// </summary>
        private IHashObject errorInfo;

        private string _connectionString = "";

        /// <summary>
        /// 连接字串符，未指定时取登录账套的连接
        /// </summary>
        internal virtual string ConnectionString
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_connectionString))
                    return SessionManager.ConnectionString;
                return _connectionString;
            }
            set { _connectionString = value; }
        }

        #endregion

        #region IPostBill

        /// <summary>
        /// 保存（非草稿时过账）
        /// </summary>
        public IResultData Post(Tbill bill)
        {
            return Run(bill, false, true);
        }

        /// <summary>
        /// 批量过账：草稿单据保存并过账
        /// </summary>
        public IResultData BatchPost(Tbill bill)
        {
            bill.IsDraft = 0;
            return Run(bill, false, true);
        }

        /// <summary>
        /// 重新保存（已过账单据修改后重新过账）
        /// </summary>
        public IResultData AgainPost(Tbill bill)
        {
            return Run(bill, true, true);
        }

        /// <summary>
        /// 只过账：单据已保存，不再保存表头明细
        /// </summary>
        public IResultData PostOnly(Tbill bill)
        {
            return Run(bill, false, false);
        }

        /// <summary>
        /// 获取重新保存串号：单据商品行上的序列号，以逗号分隔
        /// </summary>
        public virtual string GetAgainInSerial(Tbill bill)
        {
            List<string> serials = new List<string>();
            foreach (Tdetail detail in bill.Details)
            {
                GoodsBillDetail goods = detail as GoodsBillDetail;
                if (goods == null)
                    continue;
                foreach (BillSerial serial in goods.Serials)
                {
                    if (!string.IsNullOrEmpty(serial.Serial))
                        serials.Add(serial.Serial);
                }
            }
            return string.Join(",", serials);
        }

        /// <summary>
        /// 在调用方的连接(和事务)中过账，结果信息放在 CustomData["msg"]；事务由调用方提交或回滚
        /// </summary>
        public IResultData PostForOS(Tbill bill, DbHelper db)
        {
            Task task = db as Task;
            if (task == null)
            {
                throw new ArgumentException("过账需要 Galbenia.Task.Task 连接", "db");
            }
            return Execute(bill, () =>
            {
                this.Db = task;
                SetDbHelper();
                Check();
                Save();
                return bill.IsDraft != 0 || Posting();
            });
        }

        #endregion

        #region 流程

        /// <summary>
        /// 连接 -> 检查 -> 开事务 -> 保存 -> 过账 -> 提交；过账失败或异常时回滚
        /// </summary>
        /// <param name="bill">单据</param>
        /// <param name="again">是否重新过账</param>
        /// <param name="save">是否保存表头明细</param>
        private IResultData Run(Tbill bill, bool again, bool save)
        {
            return Execute(bill, () =>
            {
                using (Task db = new Task(ConnectionString))
                {
                    this.Db = db;
                    SetDbHelper();
                    // 检查在事务外、用同一个连接（子类的检查经 DAL 读数据）；不通过时什么也不写
                    Check();
                    db.BeginTransaction();
                    try
                    {
                        if (save)
                        {
                            Save();
                        }
                        bool posted = true;
                        if (bill.IsDraft == 0 || !save)
                        {
                            posted = again ? AgainPosting() : Posting();
                        }
                        if (posted)
                        {
                            db.CommitTransaction();
                        }
                        else
                        {
                            db.RollbackTransaction();
                        }
                        return posted;
                    }
                    catch
                    {
                        if (db.HasBegunTransaction)
                        {
                            db.RollbackTransaction();
                        }
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// 执行保存过账；work 返回 false 时结果为 DealError 记下的信息，异常时为异常信息
        /// </summary>
        private IResultData Execute(Tbill bill, Func<bool> work)
        {
            IResultData result = new ResultData();
            this.bill = bill;
            this.errorInfo = null;
            try
            {
                result.IsSuccess = work();
                result.CustomData = result.IsSuccess ? SuccessInfo() : (errorInfo ?? ErrorInfo(string.Format("单据【{0}】过账失败", bill.BillCode)));
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.CustomData = ErrorInfo(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 保存前的检查：表头、明细；返回 false 时以“检查未通过”拒绝
        /// </summary>
        private void Check()
        {
            if (!CheckBillIndex())
            {
                throw new Exception(string.Format("单据【{0}】表头检查未通过", bill.BillCode));
            }
            if (!CheckDetails())
            {
                throw new Exception(string.Format("单据【{0}】明细检查未通过", bill.BillCode));
            }
        }

        private IHashObject SuccessInfo()
        {
            IHashObject info = new HashObject();
            info["BillNo"] = bill.BillNo;
            info["msg"] = string.Format(bill.IsDraft == 0 ? "单据【{0}】过账成功" : "单据【{0}】保存成功", bill.BillCode);
            return info;
        }

        private IHashObject ErrorInfo(string msg)
        {
            IHashObject info = new HashObject();
            info["Step"] = 0;
            info["errCode"] = 1;
            info["msg"] = msg;
            return info;
        }

        #endregion

        #region 子类实现

        /// <summary>
        /// 把 Db 交给子类的 DAL
        /// </summary>
        protected abstract void SetDbHelper();

        /// <summary>
        /// 保存表头
        /// </summary>
        protected abstract void BillIndexSave();

        /// <summary>
        /// 保存明细
        /// </summary>
        protected abstract void BillDetailSave();

        /// <summary>
        /// 保存单据：表头（取得 BillNo）后明细
        /// </summary>
        protected virtual void Save()
        {
            BillIndexSave();
            BillDetailSave();
        }

        /// <summary>
        /// 过账（子类写过账的 SQL；基类没有通用的过账过程）
        /// </summary>
        public abstract bool Posting();

        /// <summary>
        /// 重新过账（子类写过账的 SQL）
        /// </summary>
        public abstract bool AgainPosting();

        #endregion

        #region 检查

        /// <summary>
        /// 检查表头：单据编号不能为空
        /// </summary>
        protected virtual bool CheckBillIndex()
        {
            if (string.IsNullOrWhiteSpace(bill.BillCode))
            {
                throw new Exception("单据编号不能为空！");
            }
            return true;
        }

        /// <summary>
        /// 检查明细：至少一行
        /// </summary>
        protected virtual bool CheckDetails()
        {
            if (bill.Details == null || bill.Details.Count == 0)
            {
                throw new Exception(string.Format("单据【{0}】没有明细！", bill.BillCode));
            }
            return true;
        }

        /// <summary>
        /// 检查明细的会计项目在基本资料中存在
        /// </summary>
        /// <param name="financeID">项目ID</param>
        /// <param name="caption">提示用的名称，如“项目”</param>
        /// <param name="financeName">单据上的项目名称</param>
        protected void CheckBillFinance(int financeID, string caption, string financeName)
        {
            if (financeID <= 0)
            {
                throw new Exception(string.Format("请选择{0}！", caption));
            }
            IHashObject data = new HashObject();
            GetBaseInfo.GetBaseData(data, "FinanceID", financeID.ToString());
            if (string.IsNullOrEmpty(Convert.ToString(data["FinanceName"])))
            {
                throw new Exception(string.Format("{0}【{1}】不存在或已删除！", caption, financeName));
            }
        }

        /// <summary>
        /// 过账前检查数据：单据已保存且有明细。返回 0 通过，否则为错误码，ErrorStep 为检查步骤。
        /// 库存、期间等数据库中的检查没有通用的过程，由子类覆盖时加上。
        /// </summary>
        /// <param name="ErrorStep">检查数据报错的步骤</param>
        /// <param name="ErrRowIndex">检查数据报错的行号（列 RowIndex）</param>
        /// <param name="LastMonthExcuteDate">检查所按的日期</param>
        /// <param name="ErrDetails">报错的说明</param>
        protected virtual int PostingBeginCheckBillData(ref int ErrorStep, ref DataTable ErrRowIndex, DateTime LastMonthExcuteDate, ref string ErrDetails)
        {
            if (bill.BillNo <= 0)
            {
                ErrorStep = 1;
                ErrDetails = string.Format("单据【{0}】还没有保存，不能过账", bill.BillCode);
                return 1;
            }
            if (bill.Details.Count == 0)
            {
                ErrorStep = 2;
                ErrDetails = string.Format("单据【{0}】没有明细，不能过账", bill.BillCode);
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// 记下过账失败的信息，作为返回结果的 CustomData
        /// </summary>
        /// <param name="errCode">错误码</param>
        /// <param name="step">检查步骤</param>
        /// <param name="rowIndex">出错的行号（0 为整张单据）</param>
        /// <param name="errRows">出错的行</param>
        /// <param name="errDetails">说明</param>
        protected void DealError(int errCode, int step, int rowIndex, DataTable errRows, string errDetails)
        {
            IHashObject info = new HashObject();
            info["Step"] = step;
            info["errCode"] = errCode;
            info["RowIndex"] = rowIndex;
            info["ErrRows"] = errRows;
            info["msg"] = string.IsNullOrEmpty(errDetails)
                ? string.Format("单据【{0}】过账前检查未通过（步骤{1}，错误码{2}）", bill.BillCode, step, errCode)
                : errDetails;
            errorInfo = info;
        }

        /// <summary>
        /// 写操作日志；单据的表头明细由子类按自己的模型写
        /// </summary>
        /// <param name="operationtype">操作类型</param>
        protected virtual void SaveOperationLogs(int operationtype = 0)
        {
        }

        #endregion
    }
}
