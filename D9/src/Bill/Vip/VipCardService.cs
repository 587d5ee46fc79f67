/*
 * Recomputes a member card's level, meaning its card type, from its spending or its points, and
 * writes the new type back to VS_VipCard. Each entry point opens a Task and then runs the same
 * chain. GetAutoUpCard loads the card's current type and drops cards that must not change,
 * GetAllCardType loads every auto-level type, GetUpdateCardType picks the target, and
 * UpdateCardType runs the UPDATE. The web methods catch and log exceptions by message, so callers
 * get no error back. BillVipCard carries both the card under check and each candidate type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Vip;

namespace D9.Bill.Vip
{
    /// <summary>
    /// 会员卡服务
    /// </summary>
    [WebService(EnableSession = true)]
    [NeedLogin]
    public class VipCardService
    {
        #region 单单据会员卡自动变更等级
        /// <summary>
        /// Handles one card after a bill is posted. Through UpdateType, the card's TotalMoney and
        /// CentBalance are read from the database.
        /// </summary>
        [WebMethod]
        public void UpdateVipCardType(BillVipCard card)
        {
            try
            {
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    UpdateType(task, card);
                }
            }
            catch (Exception ex)
            {
                Galbenia.Logging.Log.Error(ex.Message);
            }
        }
        #endregion

        #region 批量自动变更会员等级
        [WebMethod]
        public void UpdateVipCardTypeBatch(List<BillVipCard> list)
        {
            try
            {
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    // All auto-level types are loaded once and reused for every card in the list.
                    // If none are defined, no card is touched.
                    List<BillVipCard> listAllCardType = GetAllCardType(task);
                    if (listAllCardType.Count == 0)
                    {
                        return;
                    }
                    foreach (var item in list)
                    {
                        // In batch mode the query leaves out TotalMoney and CentBalance, so those
                        // values come from each caller-supplied item. An exception here ends the
                        // whole loop, whereas UpdateCardType logs its own failures and lets the
                        // loop go on.
                        var card = GetAutoUpCard(task, item, true);
                        if (card == null)
                        {
                            continue;
                        }

                        //获取要更新的卡类型
                        var updateCardType = GetUpdateCardType(listAllCardType, card);
                        UpdateCardType(task, card, updateCardType);
                    }
                }
            }
            catch (Exception ex)
            {
                Galbenia.Logging.Log.Error(ex.Message);
            }
        }
        #endregion

        #region 单据红冲时变更会员等级
        [WebMethod]
        public void UpdateVipCardTypeForRed(IHashObject bill)
        {
            try
            {
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    var card = GetPostBill(task, bill);
                    UpdateType(task, card);
                }
            }
            catch (Exception ex)
            {
                Galbenia.Logging.Log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Finds the card on a posted bill. PD_BillType supplies the bill's table name, then the
        /// card ID is read from the non-draft row with that BillNo and a card ID above zero.
        /// Returns null when either lookup finds no row. IsRed is true whenever the key is present,
        /// whatever its value.
        /// </summary>
        private BillVipCard GetPostBill(Task task, IHashObject bill)
        {
            task.AddParameter("@BillTypeID", bill["BillTypeID"]);
            var billTypeRow = task.SelectFirstRow(queryBillTableSql);
            if (billTypeRow == null)
            {
                return null;
            }
            task.AddParameter("@BillNo", bill["BillNo"]);
            var vipCardRow = task.SelectFirstRow(string.Format(queryVipCardIDSql, billTypeRow["BillTable"]));
            if (vipCardRow == null)
            {
                return null;
            }
            return new BillVipCard
                       {
                           VipCardID = Convert.ToInt32(vipCardRow["VipCardID"]),
                           BillType = (BillType)bill["BillTypeID"],
                           IsRed = bill.ContainsKey("IsRed")
                       };
        }
        #endregion

        #region 单据过账时变更会员等级
        /// <summary>
        /// Used by the single-card and red-reversal paths with a Task owned by the caller. The card
        /// is checked before the types are loaded, so an ineligible card costs only one query.
        /// </summary>
        internal void UpdateType(Task task, BillVipCard card)
        {
            card = GetAutoUpCard(task, card, false);
            if (card == null)
            {
                return;
            }

            List<BillVipCard> listAllCardType = GetAllCardType(task);
            if (listAllCardType.Count == 0)
            {
                return;
            }

            //获取要更新的卡类型
            var updateCardType = GetUpdateCardType(listAllCardType, card);
            UpdateCardType(task, card, updateCardType);
        }

        /// <summary>
        /// 获取单据一卡类信息
        /// </summary>
        private BillVipCard GetAutoUpCard(Task task, BillVipCard card, bool isBatch)
        {
            // Only a card whose type has AutoLevelUp = 1 returns a row. Any other card gets null,
            // which ends the level check.
            task.AddParameter("@VipCardID", card.VipCardID);

            var vipCardTypeRow = task.SelectFirstRow(string.Format(queryVipCardTypeSql,
                isBatch ? string.Empty : "b.TotalMoney, b.CentBalance,"));
            if (vipCardTypeRow == null)
            {
                return null;
            }
            // Fills card from the row, so its VipCardTypeID, thresholds and levelling rules now
            // describe the card's current type.
            StringHelper.ConvertProperties(vipCardTypeRow, card);

            // Returns null, meaning no change, in three cases. The first is a card with no type.
            // The second is a sale bill whose type levels by charge, or a sale bill that is not a
            // red reversal with CentUpType None. The third is a sale-back bill whose type levels
            // by charge. Other bill types pass through.
            if (card.VipCardTypeID == 0 ||
                (card.BillType == BillType.SaleBill &&
                 (
                     (!card.IsRed && card.CentUpType == CentUpTypes.None)
                     ||
                     card.LevelUpType == LevelUpTypes.Charge)
                ) ||
                (card.BillType == BillType.SaleBackBill &&
                 (
                     card.LevelUpType == LevelUpTypes.Charge)))
            {
                return null;
            }
            return card;
        }

        /// <summary>
        /// 获取VS_VipCardType中所有的卡类型信息
        /// </summary>
        private List<BillVipCard> GetAllCardType(Task task)
        {
            List<BillVipCard> listVipCard = new List<BillVipCard>();
            var rows = task.Select(queryAllCardTypeSql);
            // A null or empty result gives an empty list, which both callers treat as nothing to
            // do.
            if (rows == null || rows.Count == 0)
            {
                return listVipCard;
            }

            foreach (var row in rows)
            {
                var temp = new BillVipCard();
                StringHelper.ConvertProperties(row, temp);
                listVipCard.Add(temp);
            }
            return listVipCard;
        }

        /// <summary>
        /// 查找要更新的卡类型
        /// </summary>
        private BillVipCard GetUpdateCardType(List<BillVipCard> listAllCardType, BillVipCard card)
        {
            var updateCardType = new BillVipCard();
            // Candidates share the card's LevelUpType. A candidate qualifies when the card meets
            // its threshold: TotalMoney against LevelUpMoney for charge levelling, or CentBalance
            // against LevelUpCent for product levelling.
            var list = listAllCardType.FindAll(c => c.LevelUpType == card.LevelUpType);
            var findList = list.FindAll(c =>
                                        (card.LevelUpType == LevelUpTypes.Charge && card.TotalMoney >= c.LevelUpMoney)
                                        ||
                                        (card.LevelUpType == LevelUpTypes.Product &&
                                         card.CentBalance >= c.LevelUpCent));
            if (findList == null || findList.Count == 0)
            {
                // When no type qualifies, the lowest-threshold type is taken. It is applied only
                // when CentUpType is Product and it differs from the current type, which moves the
                // card down.
                var optType = list.Min();
                if (card.CentUpType != CentUpTypes.Product || optType.VipCardTypeID == card.VipCardTypeID)
                {
                    //卡类型不变
                    return null;
                }
                return optType;
            }

            // Otherwise the highest qualifying threshold wins. Example: charge types at 0, 1000
            // and 5000, current type 1000, TotalMoney 6000. All three qualify, 5000 is picked, and
            // since it beats 1000 the card moves up. With TotalMoney 800 the pick is 0, which is
            // lower than 1000 and is applied only when CentUpType is Product.
            updateCardType = findList.Max();
            int newLevelNum = updateCardType.LevelUpType == LevelUpTypes.Charge
                                  ? updateCardType.LevelUpMoney
                                  : updateCardType.LevelUpCent;
            int orgLevelNum = card.LevelUpType == LevelUpTypes.Charge ? card.LevelUpMoney : card.LevelUpCent;
            if (newLevelNum == orgLevelNum || (newLevelNum < orgLevelNum && card.CentUpType != CentUpTypes.Product))
            {
                //卡类型不变
                return null;
            }
            return updateCardType;
        }

        /// <summary>
        /// 更新会员卡类型
        /// </summary>
        private void UpdateCardType(Task task, BillVipCard card, BillVipCard updateCardType)
        {
            // A null target means the type stays as it is.
            if (updateCardType == null)
            {
                //卡类型不变
                return;
            }
            try
            {
                task.AddParameter("@VipCardID", card.VipCardID);
                task.AddParameter("@VipCardTypeID", updateCardType.VipCardTypeID);
                task.ExecuteNonQuerySQL(updateCardTypeSql);
            }
            catch (Exception ex)
            {
                // An update failure is logged with the card ID and swallowed, so a batch goes on
                // with the next card.
                Galbenia.Logging.Log.Error(string.Format("会员卡{0}等级变动异常：{1}", card.VipCardID, ex.Message));
            }
        }
        #endregion

        #region 语句SQL
        private string queryBillTableSql =
                @"SELECT BillTypeID, BillTable FROM dbo.PD_BillType WHERE BillTypeID = @BillTypeID";

        /// <summary>
        /// {0} is replaced by the BillTable name read from PD_BillType.
        /// </summary>
        private string queryVipCardIDSql = @"SELECT VipCardID FROM dbo.{0} WHERE BillNo = @BillNo AND IsDraft = 0 AND VipCardID > 0";

        /// <summary>
        /// {0} is either empty in batch mode or the TotalMoney and CentBalance columns with a
        /// trailing comma, which keeps the select list valid in both cases.
        /// </summary>
        private string queryVipCardTypeSql =
                @"SELECT b.VipCardID, {0} a.VipCardTypeID, a.AutoLevelUp, a.LevelUpType, a.LevelUpMoney, a.CentUpType, a.LevelUpCent
                                               FROM dbo.VS_VipCardType a INNER JOIN dbo.VS_VipCard b ON a.VipCardTypeID = b.VipCardTypeID WHERE b.VipCardID = @VipCardID AND a.AutoLevelUp = 1 ";

        private string queryAllCardTypeSql =
                @"SELECT a.VipCardTypeID, a.AutoLevelUp, a.LevelUpType, a.LevelUpMoney, a.CentUpType, a.LevelUpCent
                                               FROM dbo.VS_VipCardType a WHERE a.AutoLevelUp = 1";

        private string updateCardTypeSql =
                @"UPDATE dbo.VS_VipCard SET VipCardTypeID = @VipCardTypeID WHERE VipCardID = @VipCardID";
        #endregion
    }

    /// <summary>
    /// Holds either the card under check or one candidate type. CompareTo orders instances by
    /// threshold, using LevelUpMoney for charge levelling and LevelUpCent otherwise, and Min and
    /// Max in GetUpdateCardType rely on this order. Example: a charge type at 1000 compared with a
    /// product type at 500 compares 1000 with 500 and returns 1.
    /// </summary>
    public class BillVipCard : IComparable<BillVipCard>
    {
        public BillType BillType { get; set; }
        public bool IsRed { get; set; }
        public int VipCardID { get; set; }
        public int VipCardTypeID { get; set; }
        public bool AutoLevelUp { get; set; }
        public decimal TotalMoney { get; set; }
        public int CentBalance { get; set; }
        public LevelUpTypes LevelUpType { get; set; }
        public CentUpTypes CentUpType { get; set; }
        public int LevelUpMoney { get; set; }
        public int LevelUpCent { get; set; }

        int IComparable<BillVipCard>.CompareTo(BillVipCard other)
        {
            int myNum = LevelUpType == LevelUpTypes.Charge ? LevelUpMoney : LevelUpCent;
            int otherNum = other.LevelUpType == LevelUpTypes.Charge ? other.LevelUpMoney : other.LevelUpCent;
            if (otherNum > myNum)
            {
                return -1;
            }
            else if (otherNum == myNum)
            {
                return 0;
            }
            return 1;
        }
    }
}
