/*
 * Data access for VIP cards in VS_VipCard: validating and saving cards, deleting them, changing
 * their status, and reading card and card-type settings. Every query goes through the inherited Db
 * object: parameters are added with AddParameter just before the statement that names them, then
 * the statement runs, so each set of additions must stay paired with its query. SaveVipCard uses
 * all the private helpers. It checks the type, number uniqueness and usage, may ask
 * CheckTypeIsMatch for an upgrade prompt, then picks insert or update SQL and binds the columns
 * through AddSqlParam. A card counts as used once any sales, return, warehouse, point-adjustment
 * or charge record refers to it; used cards keep their opening amounts and balances and cannot be
 * deleted.
 */
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Model.Vip;
using System;
using System.Linq;
using System.Text;

namespace D9.DAL.Vip
{
    /// <summary>
    /// VipCardDAL
    /// </summary>
    public partial class VipCardDAL : DALParent
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public VipCardDAL()
        {
        }

        /// <summary>
        /// 保存会员卡
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public IResultData SaveVipCard(VipCard cardInfo)
        {
            // Checks run in order, and the first failure returns with IsSuccess false and a
            // message in CustomData. Database errors during the save are caught and reported the
            // same way instead of being thrown.
            IResultData result = new ResultData();
            if (!this.CheckCardTypeIsExists(cardInfo.VipCardTypeID))
            {
                result.IsSuccess = false;
                result.CustomData = "会员卡类型不存在";
                return result;
            }
            if (this.CheckVipCardNoIsRepeat(cardInfo.ID, cardInfo.VipCardNO))
            {
                result.IsSuccess = false;
                result.CustomData = "会员卡号重复";
                return result;
            }
            bool isUsed = this.CheckVipCardIsUsed(cardInfo.ID);
            // Once an existing card is used, its opening money and points are fixed, and a change
            // to either is rejected after comparing with the stored row. For a new or unused card,
            // the running point total is reset to the opening points, so BeginCent 100 saves
            // TotalCent as 100 whatever value was passed in.
            if (cardInfo.ID != 0 && isUsed)
            {
                IHashObject oldCardInfo = new HashObject();
                oldCardInfo = this.GetVipCardInfo(cardInfo.ID);
                if (oldCardInfo.GetValue<decimal>("BeginMoney") != cardInfo.BeginMoney)
                {
                    result.IsSuccess = false;
                    result.CustomData = "该会员卡已被使用，不能修改初始消费金额";
                    return result;
                }
                if (oldCardInfo.GetValue<decimal>("BeginCent") != cardInfo.BeginCent)
                {
                    result.IsSuccess = false;
                    result.CustomData = "该会员卡已被使用，不能修改初始积分";
                    return result;
                }
            }
            else
            {
                //初始化
                cardInfo.TotalCent = cardInfo.BeginCent;
            }
            //检查会员升级
            if (cardInfo.ID == 0 && !cardInfo.IsConfirmSave)
            {
                // Only new, unconfirmed cards are checked against level-up thresholds. ErrorCode 1
                // marks the returned message as a prompt rather than a hard failure, and
                // resubmitting with IsConfirmSave set skips this check.
                string TypeCheckMsg = this.CheckTypeIsMatch(cardInfo);
                if (!string.IsNullOrWhiteSpace(TypeCheckMsg))
                {
                    result.IsSuccess = false;
                    result.CustomData = TypeCheckMsg;
                    result.ErrorCode = 1;
                    return result;
                }
            }
            // For a used card, the update leaves opening amounts, totals and balances as stored,
            // so only the descriptive fields and Remark change.
            string sql = cardInfo.ID == 0 ? this.GetInsertSql() : this.GetUpdateSql(isUsed);
            // Binds every column parameter after the SQL is chosen and before it runs; the same
            // set serves both the insert and the update.
            this.AddSqlParam(cardInfo);
            try
            {
                this.Db.ExecuteNonQuerySQL(sql);
                result.IsSuccess = true;
                //期初数据修改
                if (!this.CheckVipCardIsUsed(cardInfo.ID))
                {
                    // While the card is still unused after the save, its opening expense amount is
                    // set to its current TotalExpenseMoney. The row is matched by card number,
                    // which the repeat check has made unique, so this also reaches a newly
                    // inserted card whose ID is still 0 in cardInfo.
                    string updateSqlForPD = " UpDate VS_VipCard set BeginExpenseMoney = @BeginExpenseMoney where VipCardNO = @VipCardNO";
                    this.Db.AddParameter("@BeginExpenseMoney", cardInfo.TotalExpenseMoney);
                    this.Db.AddParameter("@VipCardNO", cardInfo.VipCardNO);
                    this.Db.ExecuteNonQuerySQL(updateSqlForPD);
                }
            }
            catch
            {
                // Any exception from either statement is swallowed here, and only the generic
                // message is returned.
                result.IsSuccess = false;
                result.CustomData = "保存失败，请稍后重试";
            }
            return result;
        }

        /// <summary>
        /// 检查会员卡类型是否存在
        /// </summary>
        /// <param name="vipCardTypeID"></param>
        /// <returns></returns>
        private bool CheckCardTypeIsExists(int vipCardTypeID)
        {
            IHashObject hashObject = new HashObject();
            // A null first row means no type has that ID.
            string sql = "SELECT 1 FROM VS_VipCardType WHERE VipCardTypeID = @CardTypeID";
            this.Db.AddParameter("@CardTypeID", vipCardTypeID);
            return this.Db.SelectFirstRow(sql) != null;
        }

        /// <summary>
        /// 检查会员卡卡号是否重复
        /// </summary>
        /// <param name="vipCardID"></param>
        /// <param name="vipCardNo"></param>
        /// <returns></returns>
        private bool CheckVipCardNoIsRepeat(int vipCardID, string vipCardNo)
        {
            IHashObject hashObject = new HashObject();
            string sql = string.Empty;
            // An ID of 0 marks a new card, so any card already holding the number counts as a
            // repeat. Otherwise the card's own row is excluded: re-saving card 5 with its current
            // number is not a repeat, but a number held by another card is.
            if (vipCardID == 0)
            {
                sql = "SELECT 1 FROM VS_VipCard WHERE VipCardNO = @CardNo";
            }
            else
            {
                sql = "SELECT 1 FROM VS_VipCard WHERE VipCardNO = @CardNo AND VipCardID <> @CardID ";
                this.Db.AddParameter("@CardID", vipCardID);
            }
            this.Db.AddParameter("@CardNo", vipCardNo);
            return this.Db.SelectFirstRow(sql) != null;
        }

        /// <summary>
        /// Inserts 24 columns from the matching @-parameters that AddSqlParam binds; VipCardID is
        /// not written.
        /// </summary>
        private string GetInsertSql()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" INSERT INTO VS_VipCard(");
            sql.Append(" VipCardTypeID ,	VipCardNO ,	VipName ,	CardHolder ,	IDNO ,");
            sql.Append(" Sex ,				Birthday ,	[Address] ,	Tel ,			Email ,");
            sql.Append(" CreateDate ,		EndDate ,	BTypeID ,	[Status] ,		BeginMoney ,");
            sql.Append(" BeginCent ,		TotalMoney, TotalCent,  CentBalance,    Remark ,");
            sql.Append(" BeginStoreMoney ,	TotalStoreMoney, TotalExpenseMoney,     MoneyBalance");
            sql.Append(" ) VALUES (");
            sql.Append(" @VipCardTypeID ,	@VipCardNO ,	@VipName ,	@CardHolder ,	@IDNO ,");
            sql.Append(" @Sex ,				@Birthday ,	    @Address ,  @Tel ,			@Email ,");
            sql.Append(" @CreateDate ,		@EndDate ,	    @BTypeID ,	@Status ,		@BeginMoney ,");
            sql.Append(" @BeginCent ,		@TotalMoney,    @TotalCent, @CentBalance,   @Remark ,");
            sql.Append(" @BeginStoreMoney ,	@TotalStoreMoney, @TotalExpenseMoney,       @MoneyBalance)");
            return sql.ToString();
        }

        private string GetUpdateSql(bool IsUsed)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" UPDATE VS_VipCard SET ");
            sql.Append(" VipCardTypeID = @VipCardTypeID , VipCardNO = @VipCardNO, VipName = @VipName, CardHolder = @CardHolder,");
            sql.Append(" IDNO = @IDNO , Sex = @Sex, Birthday = @Birthday, Address = @Address, Tel = @Tel , Email = @Email,");
            sql.Append(" CreateDate = @CreateDate, EndDate = @EndDate, BTypeID = @BTypeID , Status = @Status,");
            // Opening amounts, totals and balances are only rewritten while the card is unused.
            // Each fragment ends with a comma because Remark always closes the SET list, so the
            // statement stays valid in both cases.
            if (!IsUsed)
            {
                sql.Append(" BeginMoney = @BeginMoney, BeginCent = @BeginCent, BeginStoreMoney = @BeginStoreMoney,");
                sql.Append(" TotalMoney = @TotalMoney, TotalCent = @TotalCent, CentBalance = @CentBalance,");
                sql.Append(" TotalStoreMoney = @TotalStoreMoney, TotalExpenseMoney = @TotalExpenseMoney, MoneyBalance = @MoneyBalance,");
            }
            sql.Append(" Remark = @Remark WHERE VipCardID = @VipCardID");
            return sql.ToString();
        }

        private void AddSqlParam(VipCard cardInfo)
        {
            this.Db.AddParameter("@VipCardID", cardInfo.ID);
            this.Db.AddParameter("@VipCardTypeID", cardInfo.VipCardTypeID);
            this.Db.AddParameter("@VipCardNO", cardInfo.VipCardNO);
            this.Db.AddParameter("@VipName", cardInfo.VipName);
            this.Db.AddParameter("@CardHolder", cardInfo.CardHolder);
            this.Db.AddParameter("@IDNO", cardInfo.IDNO);
            this.Db.AddParameter("@Sex", cardInfo.Sex);
            this.Db.AddParameter("@Birthday", cardInfo.Birthday);
            this.Db.AddParameter("@Address", cardInfo.Address);
            this.Db.AddParameter("@Tel", cardInfo.Tel);
            this.Db.AddParameter("@Email", cardInfo.Email);
            this.Db.AddParameter("@CreateDate", cardInfo.CreateDate);
            this.Db.AddParameter("@EndDate", cardInfo.EndDate);
            this.Db.AddParameter("@BTypeID", cardInfo.BTypeID);
            this.Db.AddParameter("@Status", cardInfo.Status);

            this.Db.AddParameter("@BeginMoney", cardInfo.BeginMoney);
            this.Db.AddParameter("@BeginCent", cardInfo.BeginCent);

            this.Db.AddParameter("@TotalMoney", cardInfo.TotalMoney);
            this.Db.AddParameter("@TotalCent", cardInfo.TotalCent);
            this.Db.AddParameter("@CentBalance", cardInfo.CentBalance);

            this.Db.AddParameter("@BeginStoreMoney", cardInfo.BeginStoreMoney);      //期初仓储费金额
            this.Db.AddParameter("@TotalStoreMoney", cardInfo.TotalStoreMoney);      //累计仓储费金额
            this.Db.AddParameter("@TotalExpenseMoney", cardInfo.TotalExpenseMoney);  //累计消费余额 
            this.Db.AddParameter("@MoneyBalance", cardInfo.MoneyBalance);            //金额余额

            this.Db.AddParameter("@Remark", cardInfo.Remark);
        }

        /// <summary>
        /// 检查会员卡是否已使用
        /// </summary>
        /// <param name="vipCardID"></param>
        /// <returns></returns>
        public bool CheckVipCardIsUsed(int vipCardID)
        {
            StringBuilder sql = new StringBuilder();
            // A row in any of these sales, return, warehouse, point-adjustment or charge tables
            // marks the card as used, including the _His tables. Using UNION ALL and reading only
            // the first row makes this an existence test, and every branch shares the one
            // @VipCardID parameter.
            sql.Append(" SELECT 1 FROM PD_SellBill WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT 1 FROM PD_SellBill_His WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT 1 FROM PD_SellRetBill WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT 1 FROM PD_SellRetBill_His WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT 1 FROM PD_InOutWhsBill WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT 1 FROM PD_InOutWhsBill_His WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT 1 FROM VS_CentAdjust WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            // Charge details are joined to their bills on BillNo before filtering by VipCardID.
            sql.Append(" SELECT 1 FROM VS_VipChargeDetail d INNER JOIN VS_VipChargeBill b ON d.BillNo = b.BillNo WHERE VipCardID = @VipCardID");
            sql.Append(" UNION ALL");
            sql.Append(" SELECT 1 FROM VS_VipChargeDetail_His d INNER JOIN VS_VipChargeBill_His b ON d.BillNo = b.BillNo WHERE VipCardID = @VipCardID");

            this.Db.AddParameter("@VipCardID", vipCardID);
            return this.Db.SelectFirstRow(sql.ToString()) != null;
        }

        /// <summary>
        /// 判断是否开启会员卡业务
        /// </summary>
        /// <returns></returns>
        public bool CheckIsOpened()
        {
            string sql = "SELECT IsOpen FROM D9ZTInfo";
            // Reads IsOpen from the first row of D9ZTInfo; only the value 1 counts as enabled.
            return this.Db.SelectFirstRow(sql).GetValue<int>("IsOpen") == 1;
        }

        /// <summary>
        /// 判断是否是积分卡
        /// </summary>
        /// <param name="vipCardTypeID"></param>
        public bool CheckIsScoreCard(int vipCardTypeID)
        {
            string sql = "SELECT IsScore FROM VS_VipCardType WHERE VipCardTypeID = @VipCardTypeID";
            this.Db.AddParameter("@VipCardTypeID", vipCardTypeID);
            // Only IsScore = 1 marks a points card.
            return this.Db.SelectFirstRow(sql).GetValue<int>("IsScore") == 1;
        }

        /// <summary>
        /// 判断是否是储值卡
        /// </summary>
        /// <param name="vipCardTypeID"></param>
        public bool CheckIsMoneyCard(int vipCardTypeID)
        {
            string sql = "SELECT FinanceID FROM VS_VipCardType WHERE VipCardTypeID = @VipCardTypeID";
            this.Db.AddParameter("@VipCardTypeID", vipCardTypeID);
            // Any non-zero FinanceID marks a stored-value card.
            return this.Db.SelectFirstRow(sql).GetValue<int>("FinanceID") != 0;
        }

        /// <summary>
        /// 获取会员卡数据
        /// </summary>
        /// <param name="vipCardID"></param>
        /// <returns></returns>
        private IHashObject GetVipCardInfo(int vipCardID)
        {
            // SaveVipCard reads only BeginMoney and BeginCent from this row, to compare a used
            // card's opening values.
            string sql = "SELECT VipCardID, BeginMoney, BeginCent FROM VS_VipCard WHERE VipCardID = @VipCardID";
            this.Db.AddParameter("@VipCardID", vipCardID);
            return this.Db.SelectFirstRow(sql);
        }

        /// <summary>
        /// 获取会员卡默认类型
        /// </summary>
        /// <returns></returns>
        public IHashObject GetDefaultVipCardType()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" SELECT VipCardTypeID, TypeName AS VipCardTypeName, VT.BTypeID, B.BTypeName, Discount, GiveCent");
            // The left join keeps the default type even when no business type matches, leaving
            // BTypeName null. If several types are marked default, only the first row returned is
            // used.
            sql.Append(" FROM VS_VipCardType VT LEFT JOIN BD_Btype B ON VT.BTypeID = B.BTypeID");
            sql.Append(" WHERE VT.IsDefault = 1");
            return this.Db.SelectFirstRow(sql.ToString());
        }

        /// <summary>
        /// 删除会员卡
        /// </summary>
        /// <param name="vipCardID"></param>
        /// <returns></returns>
        public IResultData DeleteVipCard(int vipCardID)
        {
            IResultData result = new ResultData();
            // A used card cannot be deleted, in line with how SaveVipCard protects its opening
            // values.
            if (this.CheckVipCardIsUsed(vipCardID))
            {
                result.IsSuccess = false;
                result.CustomData = "该会员卡已被使用，不能删除";
                return result;
            }
            string sql = "DELETE FROM VS_VipCard WHERE VipCardID = @VipCardID";
            this.Db.AddParameter("@VipCardID", vipCardID);
            try
            {
                // IsSuccess is true even when no row had that ID, because the affected row count
                // is not checked.
                this.Db.ExecuteNonQuerySQL(sql);
                result.IsSuccess = true;
            }
            catch
            {
                result.IsSuccess = false;
                result.CustomData = "会员删除卡失败，请稍后重试";
            }
            return result;
        }

        /// <summary>
        /// 更新会员卡状态
        /// </summary>
        /// <param name="vipCardID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public IResultData UpdateVipCardStatus(int vipCardID, int status)
        {
            IResultData result = new ResultData();
            string sql = "UPDATE VS_VipCard SET [Status] = @Status WHERE VipCardID = @VipCardID";
            this.Db.AddParameter("@Status", status);
            this.Db.AddParameter("@VipCardID", vipCardID);
            try
            {
                // The status value is stored as given, and success is reported whether or not a
                // card with that ID exists.
                this.Db.ExecuteNonQuerySQL(sql);
                result.IsSuccess = true;
            }
            catch
            {
                result.IsSuccess = false;
                result.CustomData = "会员卡状态修改失败，请稍后重试";
            }
            return result;
        }

        /// <summary>
        /// 检查类型是否匹配
        /// </summary>
        /// <param name="cardInfo"></param>
        /// <returns></returns>
        public string CheckTypeIsMatch(VipCard cardInfo)
        {
            // Only types with AutoLevelUp = 1 are considered; for any other type, or an unknown
            // ID, the result is an empty string, meaning no prompt.
            string sql = "SELECT VipCardTypeID, TypeName, LevelUpType, LevelUpMoney, LevelUpCent FROM dbo.VS_VipCardType WHERE VipCardTypeID = @VipCardTypeID AND AutoLevelUp = 1 ";
            this.Db.AddParameter("@VipCardTypeID", cardInfo.VipCardTypeID);
            IHashObject dataRowType = this.Db.SelectFirstRow(sql);
            if (dataRowType == null)
            {
                return string.Empty;
            }
            // LevelUpType 2 compares the card's point balance with LevelUpCent; any other value
            // compares its accumulated money with LevelUpMoney.
            bool isScoreType = Convert.ToInt16(dataRowType["LevelUpType"]) == 2;
            decimal cardLevelValue = isScoreType ? cardInfo.CentBalance : cardInfo.TotalMoney;
            decimal typeLevelValue = Convert.ToDecimal(isScoreType ? dataRowType["LevelUpCent"] : dataRowType["LevelUpMoney"]);
            string levelString = isScoreType ? "积分余额" : "累计金额";
            // Below the current type's own threshold, the prompt says the card does not yet meet
            // that type's standard.
            if (cardLevelValue < typeLevelValue)
            {
                return string.Format("当前会员卡{0}未达到会员卡类型【{1}】的标准，是否继续保存？", levelString, dataRowType["TypeName"]);
            }
            //看看有没有更高级的类型
            sql = @"SELECT VipCardTypeID, TypeName, LevelUpMoney, LevelUpCent FROM dbo.VS_VipCardType WHERE VipCardTypeID <> @VipCardTypeID AND AutoLevelUp = 1 AND LevelUpType = @LevelUpType 
                    AND ((LevelUpType = 1 AND @LevelValue >= LevelUpMoney AND LevelUpMoney > @CardValue ) 
                         OR (LevelUpType = 2 AND @LevelValue >= LevelUpCent AND LevelUpCent > @CardValue))";
            // Looks for other auto-upgrade types of the same level-up kind whose threshold is
            // above the current type's and at or below the card's value; @CardValue carries the
            // current type's threshold. Example: card money 1500 with current threshold 1000 and
            // other thresholds 1200 and 2000 matches only the 1200 type. A LevelUpType other than
            // 1 or 2 matches nothing here.
            this.Db.AddParameter("@VipCardTypeID", cardInfo.VipCardTypeID);
            this.Db.AddParameter("@LevelUpType", dataRowType["LevelUpType"]);
            this.Db.AddParameter("@LevelValue", cardLevelValue);
            this.Db.AddParameter("@CardValue", typeLevelValue);
            var typeData = this.Db.Select(sql);
            if (typeData != null && typeData.Count > 0)
            {
                var typeRow = typeData[0];
                // Keeps the candidate with the highest threshold, or the earliest row on ties, so
                // the prompt names the highest type the card qualifies for.
                for (int i = 1; i < typeData.Count; i++)
                {
                    decimal typeValue = Convert.ToDecimal(isScoreType ? typeRow["LevelUpCent"] : typeRow["LevelUpMoney"]);
                    if (Convert.ToDecimal(isScoreType ? typeData[i]["LevelUpCent"] : typeData[i]["LevelUpMoney"]) > typeValue)
                    {
                        typeRow = typeData[i];
                    }
                }
                // Reaching a higher type's threshold gives a prompt naming that type, which
                // SaveVipCard returns with ErrorCode 1.
                return string.Format("当前会员卡{0}已达到会员卡类型【{1}】的标准，是否继续保存？", isScoreType ? "积分余额" : "累计金额", typeRow["TypeName"]);
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads one card with its type name, discount and business-type name. The left joins keep
        /// the card even when those lookups find no row, and a missing card throws rather than
        /// returning null.
        /// </summary>
        public IHashObject GetVipCardData(int vipCardID)
        {
            IHashObject data = new HashObject();
            StringBuilder sql = new StringBuilder();
            sql.Append(" SELECT VipCardID, VC.VipCardTypeID, VCT.TypeName AS VipCardTypeName, VCT.Discount,");
            sql.Append(" VipCardNO, VipName, CardHolder, IDNO, Sex, Birthday, Address, VC.Tel, VC.Email,");
            sql.Append(" VC.CreateDate, EndDate, VC.BTypeID, B.BTypeName, [Status], BeginMoney ,BeginCent ,");
            sql.Append(" TotalMoney ,TotalCent ,CentBalance ,VC.Remark, BeginStoreMoney, TotalStoreMoney,");
            sql.Append(" TotalExpenseMoney ,MoneyBalance ");
            sql.Append(" FROM VS_VipCard VC");
            sql.Append(" LEFT JOIN BD_Btype B ON VC.BTypeID = B.BTypeID");
            sql.Append(" LEFT JOIN VS_VipCardType VCT ON VC.VipCardTypeID = VCT.VipCardTypeID ");
            sql.Append(" WHERE VC.VipCardID = @VipCardID");
            this.Db.AddParameter("@VipCardID", vipCardID);
            IHashObject resultVipCard = this.Db.SelectFirstRow(sql.ToString());
            if (resultVipCard == null)
            {
                throw new Exception("会员卡不存在或已被删除！");
            }
            return resultVipCard;
        }
    }
}
