/*
 * Validates, saves and posts one bill with its detail lines, as a generic base that bill types
 * fill in through overridable hooks. Every public entry point goes through Execute. Execute stores
 * the bill in a field, clears the error info, and turns a false result or any exception into a
 * failed result whose CustomData holds Step, errCode and msg. Run opens its own connection, checks
 * outside the transaction, then saves and posts inside one transaction. PostForOS does the same
 * work on a connection and transaction the caller owns. Bind must run before any check so that the
 * base DAL and the subclass DALs share the one connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo;
using D9.DAL.Bill;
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
        /// 接单（大健康）过账时调用方的连接：设置和检查按它所在的账套读取；本账套过账时为空
        /// </summary>
        protected Task OSDb;

        /// <summary>
        /// 基类检查、审核和会员卡变动所用的 DAL（与 Db 同一个连接）
        /// </summary>
        protected BillParentDAL DAL = new BillParentDAL();

        /// <summary>
        /// 审核用的单据信息，由 GetCheckDetailList 填写
        /// </summary>
        protected BillAuditCheck auditCheckBill = new BillAuditCheck();

        /// <summary>
        /// 重新过账的时间，为空时按当前时间
        /// </summary>
        public string againPostTime = string.Empty;

        /// <summary>
        /// 过账失败的信息（Step、errCode、msg、ErrRows），放在返回结果的 CustomData 中
        /// </summary>
        private IHashObject errorInfo;

        /// <summary>
        /// Empty by default, so the getter falls back to the session's connection string until a
        /// value is set.
        /// </summary>
        private string _connectionString = "";

        /// <summary>
        /// 连接字串符，未指定时取登录账套的连接
        /// </summary>
        internal virtual string ConnectionString
        {
            get
            {
                // A blank or whitespace-only value counts as unset, so assigning an empty string
                // goes back to the session connection.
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
            // The save flag is true, so the bill is always saved, and Run posts it only when
            // IsDraft is 0; a draft is stored but not posted.
            return Run(bill, false, true);
        }

        /// <summary>
        /// 批量过账：草稿单据保存并过账
        /// </summary>
        public IResultData BatchPost(Tbill bill)
        {
            // Clearing the draft flag before Run makes the save path also post the bill; the
            // change stays on the caller's object even if posting fails.
            bill.IsDraft = 0;
            return Run(bill, false, true);
        }

        /// <summary>
        /// 重新保存（已过账单据修改后重新过账）
        /// </summary>
        public IResultData AgainPost(Tbill bill)
        {
            // Passing again as true routes posting to AgainPosting, which checks against
            // againPostTime instead of the current time.
            return Run(bill, true, true);
        }

        /// <summary>
        /// 只过账：单据已保存，不再保存表头明细
        /// </summary>
        public IResultData PostOnly(Tbill bill)
        {
            // With save false, Run skips Save and posts whatever IsDraft is, since its posting
            // test is IsDraft == 0 or not save.
            return Run(bill, false, false);
        }

        /// <summary>
        /// 获取重新保存串号：单据商品行上的序列号，以逗号分隔
        /// </summary>
        public virtual string GetAgainInSerial(Tbill bill)
        {
            List<string> serials = new List<string>();
            // Only GoodsBillDetail rows carry serials and other detail types are skipped; empty
            // serial strings are dropped, so rows with serials "A", "" and "B" give "A,B".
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
            // A bill with no serials at all yields an empty string, not null.
            return string.Join(",", serials);
        }

        /// <summary>
        /// 在调用方的连接(和事务)中过账，结果信息放在 CustomData["msg"]；事务由调用方提交或回滚
        /// </summary>
        public IResultData PostForOS(Tbill bill, DbHelper db)
        {
            // Only a Task can be bound to the DAL, so any other DbHelper is rejected before
            // Execute runs; this exception reaches the caller instead of becoming a failed result.
            Task task = db as Task;
            if (task == null)
            {
                throw new ArgumentException("过账需要 Galbenia.Task.Task 连接", "db");
            }
            return Execute(bill, result =>
            {
                // The caller's connection is bound both as Db and as OSDb, which marks this as a
                // post on the caller's connection; no transaction is begun, committed or rolled
                // back here.
                Bind(task, task);
                Check();
                Save();
                // A draft is only saved. A failed post returns false and Execute builds the
                // failure from DealError's info, leaving the caller to roll back what Save wrote.
                if (bill.IsDraft == 0 && !PostAndChangeVipCard(false))
                {
                    return false;
                }
                // Succeed and ConfirmBill run inside the caller's still-open transaction.
                return Succeed(result);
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
            return Execute(bill, result =>
            {
                // The connection is disposed when the lambda leaves, whether by success, failure
                // or exception, so nothing bound to Db may be used after Run returns.
                using (Task db = new Task(ConnectionString))
                {
                    Bind(db, null);
                    // 检查在事务外、用同一个连接（子类的检查经 DAL 读数据）；不通过时什么也不写
                    Check();
                    // Beginning the transaction only after Check means a failed check leaves no
                    // open transaction and writes nothing.
                    db.BeginTransaction();
                    try
                    {
                        if (save)
                        {
                            Save();
                        }
                        bool posted = true;
                        // Posting runs when the bill is not a draft, or when nothing was saved
                        // (PostOnly). Example: IsDraft 1 with save true skips posting, posted
                        // stays true, and the draft save is committed.
                        if (bill.IsDraft == 0 || !save)
                        {
                            posted = PostAndChangeVipCard(again);
                        }
                        if (!posted)
                        {
                            // Posting reported failure through DealError without throwing, so the
                            // saved header and details are undone here rather than in the catch.
                            db.RollbackTransaction();
                            return false;
                        }
                        db.CommitTransaction();
                        // 确认生效在提交之后、连接关闭之前
                        return Succeed(result);
                    }
                    catch
                    {
                        // The guard avoids a rollback call when the Task reports no transaction in
                        // progress; rethrowing lets Execute report the exception message as a
                        // failed result.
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
        private IResultData Execute(Tbill bill, Func<IResultData, bool> work)
        {
            // Each call gets a fresh result, but bill and errorInfo are instance fields, so one
            // instance must not run two bills at once.
            IResultData result = new ResultData();
            this.bill = bill;
            // Clearing errorInfo keeps a failure recorded by a previous call from being reported
            // for this bill.
            this.errorInfo = null;
            try
            {
                if (!work(result))
                {
                    result.IsSuccess = false;
                    // When work returns false without DealError having run, such as a Posting
                    // override that just returns false, a generic failure message with the bill
                    // code is used.
                    result.CustomData = errorInfo ?? ErrorInfo(string.Format("单据【{0}】过账失败", bill.BillCode));
                }
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                // Exceptions from checks, saves and posting all end here, so a check that throws
                // reports its own text, with Step 0 and errCode 1 from ErrorInfo.
                result.CustomData = ErrorInfo(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 保存（过账）成功：写成功信息，再确认生效（子类可改写结果）
        /// </summary>
        private bool Succeed(IResultData result)
        {
            result.IsSuccess = true;
            result.CustomData = SuccessInfo();
            // ConfirmBill runs after IsSuccess and CustomData are set, so an override can read or
            // replace them; if it throws, Execute reports a failure even though Run has already
            // committed.
            ConfirmBill(result);
            return true;
        }

        /// <summary>
        /// 保存前的检查：表头、明细、表尾、关联数据；返回 false 时以“检查未通过”拒绝。
        /// 通过后没有备注的单据取自动备注。
        /// </summary>
        private void Check()
        {
            // The four checks run in a fixed order and stop at the first failure; the base checks
            // throw their own message, so these generic messages appear only when an override
            // returns false.
            if (!CheckBillIndex())
            {
                throw new Exception(string.Format("单据【{0}】表头检查未通过", bill.BillCode));
            }
            if (!CheckDetails())
            {
                throw new Exception(string.Format("单据【{0}】明细检查未通过", bill.BillCode));
            }
            if (!CheckBillEnd())
            {
                throw new Exception(string.Format("单据【{0}】表尾检查未通过", bill.BillCode));
            }
            if (!CheckRelation())
            {
                throw new Exception(string.Format("单据【{0}】的明细没有对应的原单据，或关联数据检查未通过", bill.BillCode));
            }
            // The auto comment is taken only after every check has passed, so it can rely on at
            // least one detail line; a null result is stored as an empty string.
            if (string.IsNullOrWhiteSpace(bill.Summary))
            {
                bill.Summary = AutoCreateComment() ?? string.Empty;
            }
        }

        /// <summary>
        /// 过账（或重新过账），过账成功后按单据变动会员卡的积分和消费金额
        /// </summary>
        private bool PostAndChangeVipCard(bool again)
        {
            // againPostTime matters only on the again branch.
            bool posted = again ? AgainPosting() : Posting();
            // Card changes run only after a successful post and only for a bill with a card
            // (VipCardID not 0), on the same connection and so inside Run's transaction.
            if (posted && bill.VipCardID != 0)
            {
                decimal cent = GetVipCardChangeCent();
                decimal total = GetVipCardChangeTotal();
                // The DAL call is skipped only when both changes are zero; for example, cent 10
                // with total 0 still calls ChangeVipCard with a total of 0.
                if (cent != 0 || total != 0)
                {
                    DAL.ChangeVipCard(bill.VipCardID, cent, total);
                }
            }
            return posted;
        }

        private IHashObject SuccessInfo()
        {
            IHashObject info = new HashObject();
            info["BillNo"] = bill.BillNo;
            // The message follows IsDraft, not whether posting actually ran.
            info["msg"] = string.Format(bill.IsDraft == 0 ? "单据【{0}】过账成功" : "单据【{0}】保存成功", bill.BillCode);
            return info;
        }

        private IHashObject ErrorInfo(string msg)
        {
            IHashObject info = new HashObject();
            // Step 0 and errCode 1 mark a failure from an exception, or from a false result with
            // no recorded details, as distinct from DealError's step codes.
            info["Step"] = 0;
            info["errCode"] = 1;
            info["msg"] = msg;
            return info;
        }

        #endregion

        #region 子类实现

        /// <summary>
        /// 子类把 Db 交给自己的 DAL（基类的 DAL 已由 Bind 取得 Db）
        /// </summary>
        protected virtual void SetDbHelper()
        {
        }

        /// <summary>
        /// 流程的连接交给单据、基类的 DAL 和子类的 DAL
        /// </summary>
        private void Bind(Task db, Task osDb)
        {
            // Db must be assigned before SetDbHelper, because overrides hand this.Db to their own
            // DALs.
            this.Db = db;
            // Run passes null here, so OSDb is non-null only on the PostForOS path.
            this.OSDb = osDb;
            DAL.Db = db;
            SetDbHelper();
        }

        /// <summary>
        /// 保存表头
        /// </summary>
        protected abstract void BillIndexSave();

        /// <summary>
        /// 保存明细
        /// </summary>
        protected abstract void BillDetailSave();

        /// <summary>
        /// 保存序列号（有序列号的单据覆盖）
        /// </summary>
        protected virtual void BillSerialSave()
        {
        }

        /// <summary>
        /// 保存多账户收付款（有收付款账户的单据覆盖）
        /// </summary>
        protected virtual void BillMulAccountSave()
        {
        }

        /// <summary>
        /// 保存单据：表头（取得 BillNo）后明细、序列号、多账户
        /// </summary>
        protected virtual void Save()
        {
            // Each step runs on Db inside Run's transaction, so a throw in any of them rolls all
            // of them back through Run's catch.
            BillIndexSave();
            BillDetailSave();
            BillSerialSave();
            BillMulAccountSave();
        }

        /// <summary>
        /// 自动创建备注：单据没有备注时取它（检查通过后，明细至少一行）
        /// </summary>
        protected virtual string AutoCreateComment()
        {
            // The base returns empty rather than null, so bills without an override get an empty
            // summary.
            return string.Empty;
        }

        /// <summary>
        /// 过账：过账前检查，再按单据类型执行过账过程（UP_PD_PostingBill）
        /// </summary>
        public virtual bool Posting()
        {
            // Checks against the current time. Overrides that skip PostBill must call DealError
            // themselves to return a specific failure message.
            return PostBill(false, DateTime.Now);
        }

        /// <summary>
        /// 重新过账：按重新过账的时间（againPostTime，空时为当前时间）检查后重新过账（UP_PD_AgainPostingBill）
        /// </summary>
        public virtual bool AgainPosting()
        {
            // A non-empty againPostTime is parsed with DateTime.Parse in the current culture; an
            // unparsable value throws, and Execute reports its message.
            DateTime checkDate = string.IsNullOrEmpty(againPostTime) ? DateTime.Now : DateTime.Parse(againPostTime);
            return PostBill(true, checkDate);
        }

        /// <summary>
        /// Runs the pre-post data check, then the DAL's posting call. Either failure is recorded
        /// through DealError and returns false without throwing, which lets Run roll back.
        /// </summary>
        private bool PostBill(bool again, DateTime lastMonthExcuteDate)
        {
            int errorStep = 0;
            DataTable errRowIndex = new DataTable();
            string errDetails = "";
            // errorStep, errRowIndex and errDetails start as 0, an empty table and an empty
            // string; an override fills them only on failure.
            int val = PostingBeginCheckBillData(ref errorStep, ref errRowIndex, lastMonthExcuteDate, ref errDetails);
            if (val != 0)
            {
                DealError(val, errorStep, 0, errRowIndex, errDetails);
                return false;
            }
            string msg;
            // The DAL returns 0 for success. Any other code, with its out message, is recorded as
            // step 3, after the pre-check's steps 1 and 2.
            int errCode = DAL.PostingBill(bill.BillType, bill.BillNo, SessionManager.UserID, again, out msg);
            if (errCode != 0)
            {
                DealError(errCode, 3, 0, errRowIndex, msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 确认生效：在单据保存成功之后；需要确认的单据（如订单）覆盖
        /// </summary>
        /// <param name="result">保存的结果，确认的信息写在它的 CustomData</param>
        public virtual void ConfirmBill(IResultData result)
        {
        }

        #endregion

        #region 检查

        /// <summary>
        /// 检查表头：单据编号不能为空
        /// </summary>
        protected virtual bool CheckBillIndex()
        {
            // Throws rather than returning false, so an empty code reports this text instead of
            // Check's generic header message.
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
            // Null and empty detail lists are both rejected; PostingBeginCheckBillData later reads
            // Details.Count without a null test.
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
            // Unlike CheckBillEndFinance, the item is required here: an id of 0 or below is an
            // error.
            if (financeID <= 0)
            {
                throw new Exception(string.Format("请选择{0}！", caption));
            }
            IHashObject data = new HashObject();
            // GetBaseData fills data with the base record for this FinanceID; an empty FinanceName
            // is taken to mean no such record exists.
            GetBaseInfo.GetBaseData(data, "FinanceID", financeID.ToString());
            if (string.IsNullOrEmpty(Convert.ToString(data["FinanceName"])))
            {
                throw new Exception(string.Format("{0}【{1}】不存在或已删除！", caption, financeName));
            }
        }

        /// <summary>
        /// 检查单据编号：不能为空，也不能与同类型的其他单据重复
        /// </summary>
        protected bool CheckBillCode()
        {
            // Uses the same blank test as CheckBillIndex, then asks the DAL about duplicates,
            // passing the bill type, code and the bill's own BillNo.
            if (string.IsNullOrWhiteSpace(bill.BillCode))
            {
                throw new Exception("单据编号不能为空！");
            }
            if (DAL.BillCodeExists(bill.BillType, bill.BillCode, bill.BillNo))
            {
                throw new Exception(string.Format("单据编号【{0}】已经存在！", bill.BillCode));
            }
            return true;
        }

        /// <summary>
        /// 检查经手人：选了时须存在
        /// </summary>
        protected void CheckEtype(int elyID)
        {
            // isMust is 0, so an unset employee passes and a set one must exist.
            CheckBase(BillParentDAL.BaseKind.Etype, elyID, 0, "经手人");
        }

        /// <summary>
        /// 检查部门：选了时须存在
        /// </summary>
        protected void CheckDtype(int deptID)
        {
            CheckBase(BillParentDAL.BaseKind.Dtype, deptID, 0, "部门");
        }

        /// <summary>
        /// 检查往来单位
        /// </summary>
        /// <param name="btypeID">单位ID</param>
        /// <param name="isMust">非 0 时必须选择</param>
        protected void CheckBtype(int btypeID, int isMust)
        {
            CheckBase(BillParentDAL.BaseKind.Btype, btypeID, isMust, "往来单位");
        }

        /// <summary>
        /// 检查仓库
        /// </summary>
        /// <param name="whsID">仓库ID</param>
        /// <param name="isMust">非 0 时必须选择</param>
        protected void CheckKtype(int whsID, int isMust)
        {
            CheckBase(BillParentDAL.BaseKind.Ktype, whsID, isMust, "仓库");
        }

        /// <summary>
        /// 检查明细的商品：必须选择且存在
        /// </summary>
        protected void CheckPtype(int goodsID, string goodsName)
        {
            // Unlike the optional base checks, a detail line must always name a goods item.
            if (goodsID <= 0)
            {
                throw new Exception("明细中有未选择商品的行！");
            }
            // A null name from the DAL means the record is missing or deleted; CheckBase and
            // CheckBillEndFinance use the same test.
            if (DAL.GetBaseName(BillParentDAL.BaseKind.Ptype, goodsID) == null)
            {
                throw new Exception(string.Format("商品【{0}】不存在或已删除！", goodsName));
            }
        }

        /// <summary>
        /// 检查明细的库位：选了时须是该仓库的库位
        /// </summary>
        /// <param name="whsPtID">库位ID</param>
        /// <param name="whsID">明细的仓库</param>
        /// <param name="whsPtName">库位名称</param>
        /// <param name="isMust">非 0 时必须选择</param>
        protected void CheckWhsPt(int whsPtID, int whsID, string whsPtName, int isMust)
        {
            // An id of 0 or below means no location was chosen; with isMust 0 that passes without
            // a DAL call.
            if (whsPtID <= 0)
            {
                if (isMust != 0)
                {
                    throw new Exception("请选择库位！");
                }
                return;
            }
            // The location must belong to whsID, the detail's own warehouse, not just exist.
            if (!DAL.WhsPtInWhs(whsPtID, whsID))
            {
                throw new Exception(string.Format("库位【{0}】不存在或不属于所选仓库！", whsPtName));
            }
        }

        /// <summary>
        /// 检查明细的商品属性：选了时须是该商品属性组的属性
        /// </summary>
        protected void CheckPPt(int ppt1ID, int ppt2ID, int goodsID, string goodsName)
        {
            // Checking is skipped only when both property ids are unset; if either is set, the
            // pair is checked against the goods item together.
            if (ppt1ID <= 0 && ppt2ID <= 0)
            {
                return;
            }
            if (!DAL.GoodsHasPpt(goodsID, ppt1ID, ppt2ID))
            {
                throw new Exception(string.Format("商品【{0}】的属性不存在或已删除！", goodsName));
            }
        }

        /// <summary>
        /// Shared rule for optional base data: an id of 0 or below passes unless isMust is
        /// non-zero, and a set id must resolve to a name. Example: CheckBtype(0, 1) throws asking
        /// for a trading unit, while CheckBtype(0, 0) returns.
        /// </summary>
        private void CheckBase(BillParentDAL.BaseKind kind, int id, int isMust, string caption)
        {
            if (id <= 0)
            {
                if (isMust != 0)
                {
                    throw new Exception(string.Format("请选择{0}！", caption));
                }
                return;
            }
            if (DAL.GetBaseName(kind, id) == null)
            {
                throw new Exception(string.Format("{0}不存在或已删除！", caption));
            }
        }

        /// <summary>
        /// 检查表尾（收付款账户等）；基类没有表尾项目
        /// </summary>
        protected virtual bool CheckBillEnd()
        {
            // Base bills have no footer items, so this check always passes.
            return true;
        }

        /// <summary>
        /// 检查表尾的收付款账户：选了时须存在
        /// </summary>
        /// <param name="financeID">账户ID</param>
        /// <param name="caption">提示用的名称，如“付款账户”</param>
        protected void CheckBillEndFinance(int financeID, string caption)
        {
            // Optional: an unset account passes without a lookup.
            if (financeID <= 0)
            {
                return;
            }
            if (DAL.GetBaseName(BillParentDAL.BaseKind.Finance, financeID) == null)
            {
                throw new Exception(string.Format("{0}不存在或已删除！", caption));
            }
        }

        /// <summary>
        /// 检查单据的会员卡：存在、未过期（只比较日期，当天到期仍可用）、状态为 1（正常）
        /// </summary>
        protected void CheckVipCard(int vipCardID)
        {
            // A null row means the card id was not found.
            IHashObject vipInfo = DAL.GetVipInfo(vipCardID);
            if (vipInfo == null)
            {
                throw new Exception("会员卡不存在！");
            }
            // Only dates are compared, so a card whose EndDate is today passes and one that ended
            // yesterday fails.
            if (Convert.ToDateTime(vipInfo["EndDate"]).Date < DateTime.Now.Date)
            {
                throw new Exception("会员卡已过期！");
            }
            if (vipInfo["Status"].ToString() != "1")
            {
                // Any status other than 1 fails; status 2 reads as stopped, and every other value
                // is reported as lost.
                throw new Exception("会员卡" + (vipInfo["Status"].ToString() == "2" ? "停用！" : "挂失！"));
            }
        }

        /// <summary>
        /// 检查与其他数据的关联（原单据、会员卡等）；返回 false 时拒绝保存
        /// </summary>
        public virtual bool CheckRelation()
        {
            // The base always passes; Check treats an override's false as missing source bills or
            // failed related data.
            return true;
        }

        /// <summary>
        /// 填写审核用的单据信息 auditCheckBill；基类只有空的信息
        /// </summary>
        protected virtual void GetCheckDetailList()
        {
            // Replaces auditCheckBill with empty info on each call, so overrides should fill a
            // fresh object rather than rely on an earlier call.
            auditCheckBill = new BillAuditCheck();
        }

        /// <summary>
        /// 是否可以不经审核过账（确认）：单据已审核通过或无需审核，或它的类型没有在用的审核设置，
        /// 或在用的审核条件都不满足。
        /// </summary>
        /// <param name="isTwoLevelStore">二级库存单据：不按审核设置，只看单据的审核状态</param>
        protected bool IsCanPost(bool isTwoLevelStore)
        {
            // The three approved states allow posting at once, without reading audit settings.
            if (bill.AuditStatus == (int)AuditStatus.PassWithoutFlow || bill.AuditStatus == (int)AuditStatus.PassWithoutAudit
                || bill.AuditStatus == (int)AuditStatus.PassWithAudit)
            {
                return true;
            }
            // A bill that is being audited, failed its audit, or is a two-level stock bill not
            // already approved waits for the audit flow.
            if (bill.AuditStatus == (int)AuditStatus.Auditing || bill.AuditStatus == (int)AuditStatus.FailWithAudit || isTwoLevelStore)
            {
                return false;
            }
            // The audit info must be filled before NeedAudit reads its Total, PayRecTotal and
            // detail list.
            GetCheckDetailList();
            // Any single matching setting blocks posting; when no settings come back, the loop is
            // empty and posting is allowed.
            foreach (IHashObject item in DAL.GetAuditSetItems(bill.BillType))
            {
                if (NeedAudit(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 一条审核条件（SS_AuditStepReason 的 ItemsID、Value）对本单据是否成立
        /// </summary>
        private bool NeedAudit(IHashObject item)
        {
            decimal limit;
            // An empty or unparsable Value leaves limit at 0, so a total limit then matches any
            // total of 0 or more.
            decimal.TryParse(Convert.ToString(item["Value"]), out limit);
            switch ((D9.Model.SysSet.AuditItem)Convert.ToInt32(item["ItemsID"]))
            {
                case D9.Model.SysSet.AuditItem.TotalLimit:
                    // Example: Value "5000" with a bill Total of 6000 needs audit, and so does a
                    // Total of exactly 5000 because the bound is inclusive; 4999 does not.
                    return auditCheckBill.Total >= limit;
                case D9.Model.SysSet.AuditItem.TotalUBound:
                    return auditCheckBill.Total >= limit;
                case D9.Model.SysSet.AuditItem.PTotalUBound:
                case D9.Model.SysSet.AuditItem.GTotalUBound:
                    // The payment and receipt bounds both compare the same PayRecTotal.
                    return auditCheckBill.PayRecTotal >= limit;
                case D9.Model.SysSet.AuditItem.HasGift:
                    // True as soon as any checked detail is marked as a gift.
                    return auditCheckBill.listCheckDetail.Exists(d => d.Gift);
                default:
                    // 必须审核，以及要按商品价格、库存判断的条件：交给审核流程
                    return true;
            }
        }

        /// <summary>
        /// 过账后会员卡积分的变动（有会员卡的单据覆盖）
        /// </summary>
        protected virtual decimal GetVipCardChangeCent()
        {
            // Zero cent together with zero total makes PostAndChangeVipCard skip the card update.
            return 0;
        }

        /// <summary>
        /// 过账后会员卡消费金额的变动（有会员卡的单据覆盖）
        /// </summary>
        protected virtual decimal GetVipCardChangeTotal()
        {
            return 0;
        }

        /// <summary>
        /// 在新的连接上执行（查询、反审核等不属于保存过账的操作）；基类 DAL 用同一个连接
        /// </summary>
        public void CreateDbHelper(deleteEvent fun)
        {
            // The connection is disposed when fun returns; Run and PostForOS rebind DAL.Db through
            // Bind, so this reassignment does not carry into a later save.
            using (Task dbhelper = new Task(ConnectionString))
            {
                DAL.Db = dbhelper;
                // fun receives the same Task that the base DAL now uses.
                fun.Invoke(dbhelper);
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
            // A BillNo of 0 or below means the header was never saved, as with PostOnly on an
            // unsaved bill; this gives step 1 and code 1.
            if (bill.BillNo <= 0)
            {
                ErrorStep = 1;
                ErrDetails = string.Format("单据【{0}】还没有保存，不能过账", bill.BillCode);
                return 1;
            }
            // An empty detail list gives step 2 and code 2. Overrides that add database checks
            // should still return 0 only when every check passes.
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
            // Each call replaces errorInfo, so when several failures are recorded in one run, only
            // the last is returned.
            IHashObject info = new HashObject();
            info["Step"] = step;
            info["errCode"] = errCode;
            info["RowIndex"] = rowIndex;
            info["ErrRows"] = errRows;
            // Without details, the message shows the step and the code; for example, step 3 with
            // code 5 gives a message naming step 3 and error code 5.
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
