/*
 * Stores and reads membership card types together with their goods score rows. GetFromData reads
 * one type through the shared TypeColumns query, then attaches its score rows, joined either to
 * goods or to goods types depending on the type's GoodsScoreType. SaveData and UpDateData both go
 * through Save. Save first rejects a duplicate name, then runs the type write, the removal of old
 * score rows on update, and one insert per score entry inside a single SaveTransaction.Run call.
 * Delete refuses any type still held by a card. SetDefult sets IsDefault on all rows in one
 * UPDATE. Each statement has its parameters added to Db just before it runs, which is why
 * @VipCardTypeID is added again before each later statement that uses it.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using D9.Interface.Model;
using D9.Model.Vip;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.DAL.Vip
{
    /// <summary>
    /// 会员卡类型 (VS_VipCardType) and its goods score list (VS_GoodsScore: per goods or goods type,
    /// every Total spent earns Cent).
    /// </summary>
    public class VipCardTypeDAL : DALParent
    {
        /// <summary>
        /// The columns of a card type, named as VipCardType's properties.
        /// </summary>
        private const string TypeColumns = @"VT.VipCardTypeID, VT.TypeName, VT.Discount, VT.AutoLevelUp, VT.LevelUpType, VT.LevelUpMoney, VT.CentUpType, VT.LevelUpCent,
            VT.BTypeID, B.BTypeName, VT.IsScore, VT.GiveCent, VT.IsPerWeek, VT.WeekDay, VT.IsBirthDay, VT.IsSpecified, VT.PerWeekMul, VT.BirthDayMul,
            VT.SpecifiedMul, VT.SpecifiedStartDate, VT.SpecifiedEndDate, VT.ScoreType, VT.BillTotal, VT.BillCent, VT.GoodsScoreType,
            VT.IsOtherGoods, VT.OtherTotal, VT.OtherCent, VT.IsDeduction, VT.DeductionCent, VT.DeductionTotal, VT.ULimitType,
            VT.TotolULimit, VT.PercentULimit, VT.IsAllPay, VT.FinanceID, VT.Remark, VT.IsDefault
            FROM VS_VipCardType VT LEFT JOIN BD_Btype B ON VT.BTypeID = B.BTypeID";

        public VipCardTypeDAL()
        {
        }

        public VipCardTypeDAL(Task db)
            : base(db)
        {
        }

        /// <summary>
        /// 会员卡类型列表
        /// </summary>
        public DataTable GetListData(HashObject param)
        {
            // Returns every type ordered by ID. The LEFT JOIN keeps types whose BTypeID matches no
            // BD_Btype row; for those, BTypeName comes back null.
            return Db.ExecuteSQL("SELECT " + TypeColumns + " ORDER BY VT.VipCardTypeID");
        }

        /// <summary>
        /// 会员卡类型, with its goods score list under "GoodsDataSource"; null when it does not exist.
        /// </summary>
        public IHashObject GetFromData(int vipCardTypeID)
        {
            Db.AddParameter("@VipCardTypeID", vipCardTypeID);
            // When no row matches, this yields null, and the method passes that null straight back
            // without running the score query.
            IHashObject data = Db.SelectFirstRow("SELECT " + TypeColumns + " WHERE VT.VipCardTypeID = @VipCardTypeID");
            if (data == null)
            {
                return null;
            }
            // By goods type the score rows name a BD_Goods_Type, else a BD_Goods.
            string sql = Convert.ToInt32(data["GoodsScoreType"]) == (int)GoodsScoreTypes.GoodsType
                ? "SELECT s.GoodsID, t.TypeName AS GoodsName, s.Total, s.Cent FROM VS_GoodsScore s LEFT JOIN BD_Goods_Type t ON s.GoodsID = t.GoodsTypeID WHERE s.VipCardTypeID = @VipCardTypeID"
                : "SELECT s.GoodsID, g.GoodsNO, g.GoodsName, s.Total, s.Cent FROM VS_GoodsScore s LEFT JOIN BD_Goods g ON s.GoodsID = g.GoodsID WHERE s.VipCardTypeID = @VipCardTypeID";
            // The second query gets its own @VipCardTypeID, added again just before it runs.
            Db.AddParameter("@VipCardTypeID", vipCardTypeID);
            // In goods-type mode the type name is aliased as GoodsName and there is no GoodsNO
            // column. Readers can rely on GoodsID, GoodsName, Total and Cent being present in both
            // shapes.
            data["GoodsDataSource"] = Db.Select(sql);
            return data;
        }

        /// <summary>
        /// 新增会员卡类型 with its goods score list; a repeated name is refused.
        /// </summary>
        public IResultData SaveData(VipCardType model)
        {
            return Save(model, true);
        }

        /// <summary>
        /// 修改会员卡类型; its goods score list is replaced. A repeated name is refused.
        /// </summary>
        public IResultData UpDateData(VipCardType model)
        {
            // Unlike SaveData, this uses the model's own VipCardTypeID both for the name check and
            // for the UPDATE's WHERE clause.
            return Save(model, false);
        }

        /// <summary>
        /// isNew chooses between insert and update. After a successful save, the type's ID (newly
        /// generated on insert) is returned in Data.
        /// </summary>
        private IResultData Save(VipCardType model, bool isNew)
        {
            IResultData result = new ResultData();
            Db.AddParameter("@TypeName", model.TypeName);
            // A new type is compared against ID 0, so any other row with a nonzero ID and the same
            // name blocks it. An update excludes its own row, so type 5 keeping its current name
            // passes, while type 5 taking type 7's name is refused.
            Db.AddParameter("@VipCardTypeID", isNew ? 0 : model.VipCardTypeID);
            if (Db.SelectFirstRow("SELECT 1 FROM VS_VipCardType WHERE TypeName = @TypeName AND VipCardTypeID <> @VipCardTypeID") != null)
            {
                result.IsSuccess = false;
                result.CustomData = "会员卡类型名称重复";
                // The refusal message goes into CustomData, and nothing is written.
                return result;
            }
            // All writes inside the delegate run through SaveTransaction.Run together with a
            // failure text, and its result replaces the earlier one.
            result = SaveTransaction.Run(Db, delegate
            {
                // These parameters are added before either statement runs. AddTypeParameters also
                // adds @VipCardTypeID, which UpdateSql's WHERE clause needs.
                AddTypeParameters(model);
                if (isNew)
                {
                    // The INSERT and SELECT SCOPE_IDENTITY() run as one batch, so the scalar
                    // returned is the identity this insert produced. It is stored on the model so
                    // that SaveGoodsScore and result.Data both use the new ID.
                    model.VipCardTypeID = Convert.ToInt32(Db.ExecuteScalerSQL(InsertSql + " SELECT SCOPE_IDENTITY()"));
                }
                else
                {
                    Db.ExecuteNonQuerySQL(UpdateSql);
                    Db.AddParameter("@VipCardTypeID", model.VipCardTypeID);
                    // The old score rows are deleted and then rewritten below, so the model's
                    // GoodsList fully replaces them; a null or empty list leaves the type with no
                    // score rows.
                    Db.ExecuteNonQuerySQL("DELETE FROM VS_GoodsScore WHERE VipCardTypeID = @VipCardTypeID");
                }
                // This runs in the same delegate as the type write, so a failing score insert
                // belongs to the same transaction run.
                SaveGoodsScore(model.VipCardTypeID, model.GoodsList);
            }, "会员卡类型保存失败，请稍后重试");
            if (result.IsSuccess)
            {
                // Data is set only on success; after a refusal or failure the caller finds no ID
                // there.
                result.Data = model.VipCardTypeID;
            }
            return result;
        }

        /// <summary>
        /// The stored columns of a card type, each saved from the parameter of its name.
        /// </summary>
        private static readonly string[] SavedColumns =
        {
            "TypeName", "Discount", "AutoLevelUp", "LevelUpType", "LevelUpMoney", "CentUpType", "LevelUpCent", "BTypeID", "IsScore",
            "GiveCent", "IsPerWeek", "WeekDay", "IsBirthDay", "IsSpecified", "PerWeekMul", "BirthDayMul", "SpecifiedMul",
            "SpecifiedStartDate", "SpecifiedEndDate", "ScoreType", "BillTotal", "BillCent", "GoodsScoreType", "IsOtherGoods",
            "OtherTotal", "OtherCent", "IsDeduction", "DeductionCent", "DeductionTotal", "ULimitType", "TotolULimit",
            "PercentULimit", "IsAllPay", "FinanceID", "Remark"
        };

        /// <summary>
        /// A new type is not the default one.
        /// </summary>
        private static readonly string InsertSql = string.Format("INSERT INTO VS_VipCardType({0}, IsDefault) VALUES(@{1}, 0)",
            string.Join(", ", SavedColumns), string.Join(", @", SavedColumns));

        private static readonly string UpdateSql = string.Format("UPDATE VS_VipCardType SET {0} WHERE VipCardTypeID = @VipCardTypeID",
            string.Join(", ", Array.ConvertAll(SavedColumns, c => c + " = @" + c)));

        private void AddTypeParameters(VipCardType model)
        {
            Db.AddParameter("@VipCardTypeID", model.VipCardTypeID);
            Db.AddParameter("@TypeName", model.TypeName);
            Db.AddParameter("@Discount", model.Discount);
            Db.AddParameter("@AutoLevelUp", model.AutoLevelUp);
            Db.AddParameter("@LevelUpType", (int)model.LevelUpType);
            Db.AddParameter("@LevelUpMoney", model.LevelUpMoney);
            Db.AddParameter("@CentUpType", (int)model.CentUpType);
            Db.AddParameter("@LevelUpCent", model.LevelUpCent);
            Db.AddParameter("@BTypeID", model.BtypeID);
            Db.AddParameter("@IsScore", model.IsScore);
            Db.AddParameter("@GiveCent", model.GiveCent);
            Db.AddParameter("@IsPerWeek", model.IsPerWeek);
            Db.AddParameter("@WeekDay", model.WeekDay ?? string.Empty);
            Db.AddParameter("@IsBirthDay", model.IsBirthDay);
            Db.AddParameter("@IsSpecified", model.IsSpecified);
            Db.AddParameter("@PerWeekMul", model.PerWeekMul);
            Db.AddParameter("@BirthDayMul", model.BirthDayMul);
            Db.AddParameter("@SpecifiedMul", model.SpecifiedMul);
            // An unset date (DateTime.MinValue) is sent as NULL; see NullIfUnset.
            Db.AddParameter("@SpecifiedStartDate", NullIfUnset(model.SpecifiedStartDate));
            Db.AddParameter("@SpecifiedEndDate", NullIfUnset(model.SpecifiedEndDate));
            Db.AddParameter("@ScoreType", (int)model.ScoreType);
            Db.AddParameter("@BillTotal", model.BillTotal);
            Db.AddParameter("@BillCent", model.BillCent);
            Db.AddParameter("@GoodsScoreType", (int)model.GoodsScoreType);
            Db.AddParameter("@IsOtherGoods", model.IsOtherGoods);
            Db.AddParameter("@OtherTotal", model.OtherTotal);
            Db.AddParameter("@OtherCent", model.OtherCent);
            Db.AddParameter("@IsDeduction", model.IsDeduction);
            Db.AddParameter("@DeductionCent", model.DeductionCent);
            Db.AddParameter("@DeductionTotal", model.DeductionTotal);
            Db.AddParameter("@ULimitType", (int)model.ULimitType);
            Db.AddParameter("@TotolULimit", model.TotolULimit);
            Db.AddParameter("@PercentULimit", model.PercentULimit);
            Db.AddParameter("@IsAllPay", model.IsAllPay);
            Db.AddParameter("@FinanceID", model.FinanceID);
            Db.AddParameter("@Remark", model.Remark ?? string.Empty);
        }

        private static object NullIfUnset(DateTime value)
        {
            // DateTime.MinValue marks an unset date and becomes DBNull.Value; any other date is
            // passed through unchanged.
            return value == DateTime.MinValue ? (object)DBNull.Value : value;
        }

        /// <summary>
        /// One VS_GoodsScore row per entry of the list (GoodsID, Total, Cent).
        /// </summary>
        private void SaveGoodsScore(int vipCardTypeID, IList goodsList)
        {
            // A null list saves no rows; on update this still leaves the old rows deleted.
            if (goodsList == null)
            {
                return;
            }
            foreach (object item in goodsList)
            {
                // Entries that are not IHashObject are skipped without any error.
                IHashObject goods = item as IHashObject;
                if (goods == null)
                {
                    continue;
                }
                // Parameters are added again for every row, right before that row's INSERT.
                Db.AddParameter("@VipCardTypeID", vipCardTypeID);
                // A missing GoodsID, Total or Cent key is stored as 0, because 0 is given as the
                // default value.
                Db.AddParameter("@GoodsID", goods.GetValue<int>("GoodsID", 0));
                Db.AddParameter("@Total", goods.GetValue<decimal>("Total", 0m));
                Db.AddParameter("@Cent", goods.GetValue<int>("Cent", 0));
                Db.ExecuteNonQuerySQL("INSERT INTO VS_GoodsScore(VipCardTypeID, GoodsID, Total, Cent) VALUES(@VipCardTypeID, @GoodsID, @Total, @Cent)");
            }
        }

        /// <summary>
        /// 删除会员卡类型 and its goods score list; a type still held by a card is refused.
        /// </summary>
        public IResultData Delete(VipCardType model)
        {
            IResultData result = new ResultData();
            Db.AddParameter("@VipCardTypeID", model.VipCardTypeID);
            // A single card holding this type is enough to block the delete; the message goes into
            // CustomData.
            if (Db.SelectFirstRow("SELECT 1 FROM VS_VipCard WHERE VipCardTypeID = @VipCardTypeID") != null)
            {
                result.IsSuccess = false;
                result.CustomData = "该会员卡类型已被会员卡使用，不能删除";
                return result;
            }
            return SaveTransaction.Run(Db, delegate
            {
                // Added again for the delete batch inside the transaction.
                Db.AddParameter("@VipCardTypeID", model.VipCardTypeID);
                // Score rows are deleted before the type row, in one batch that shares the single
                // parameter.
                Db.ExecuteNonQuerySQL("DELETE FROM VS_GoodsScore WHERE VipCardTypeID = @VipCardTypeID DELETE FROM VS_VipCardType WHERE VipCardTypeID = @VipCardTypeID");
            }, "会员卡类型删除失败，请稍后重试");
        }

        /// <summary>
        /// 设置默认会员卡类型: this type becomes the only default; false when the update fails.
        /// </summary>
        public bool SetDefult(int vipCardTypeID)
        {
            Db.AddParameter("@VipCardTypeID", vipCardTypeID);
            try
            {
                // One statement covers every row: the given ID gets 1 and all others get 0.
                // Example: with types 1, 2 and 3 and ID 2, IsDefault becomes 0, 1, 0. An ID that
                // matches no row sets every row to 0 and still returns true.
                Db.ExecuteNonQuerySQL("UPDATE VS_VipCardType SET IsDefault = CASE VipCardTypeID WHEN @VipCardTypeID THEN 1 ELSE 0 END");
                return true;
            }
            catch (Exception)
            {
                // Any exception becomes false, and the exception itself is not passed on.
                return false;
            }
        }
    }
}
