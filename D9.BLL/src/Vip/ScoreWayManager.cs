/*
 * Works out the points a bill earns on a VIP card. It loads the card and its card type with one
 * joined query. It then picks the scoring class registered for that type's ScoreType and creates
 * it by reflection. The result and the per-line score details are copied into a BillScore. The
 * static constructor fills the registry before any lookup can run. ClearEndZero is a formatting
 * helper that Score_Rewarded also uses.
 */
using System;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Model.Vip;
using D9.DAL;
using D9.Common;

namespace D9.BLL.Vip
{
    /// <summary>
    /// 积分计算管理
    /// </summary>
    public class ScoreWayManager
    {
        /// <summary>
        /// 积分方式缓存
        /// </summary>
        static IDictionary<ScoreTypes, Type> waysDic = new Dictionary<ScoreTypes, Type>();
        /// <summary>
        /// Returns every card-type column, plus the cardholder's Birthday, for a single card; the
        /// inner join drops cards whose type row is missing.
        /// </summary>
        static string queryVipCardSql = @"SELECT a.VipCardTypeID, a.TypeName, a.Discount, a.AutoLevelUp, a.LevelUpType, a.LevelUpMoney, a.CentUpType, a.LevelUpCent
                                      ,a.BTypeID, a.IsScore, a.GiveCent, a.IsPerWeek, a.WeekDay, a.IsBirthDay, a.IsSpecified, a.PerWeekMul, a.BirthDayMul
                                      ,a.SpecifiedMul, a.SpecifiedStartDate, a.SpecifiedEndDate, a.ScoreType, a.BillTotal, a.BillCent, a.GoodsScoreType
                                      ,a.IsOtherGoods, a.OtherTotal, a.OtherCent, a.IsDeduction, a.DeductionCent, a.DeductionTotal, a.ULimitType
                                      ,a.TotolULimit, a.PercentULimit, a.Remark, a.IsDefault, b.Birthday
                                      FROM dbo.VS_VipCardType a INNER JOIN dbo.VS_VipCard b ON a.VipCardTypeID = b.VipCardTypeID WHERE b.VipCardID = @VipCardID";

        /// <summary>
        /// Runs once before any static member is used, so waysDic is filled before GetWayInstance
        /// reads it.
        /// </summary>
        static ScoreWayManager()
        {
            RegistWays();
        }

        #region  不同积分计算方式的实现

        /// <summary>
        /// 获取实体
        /// </summary>
        internal static VipCard GetVipCard(int VipCardID)
        {
            using (Task tcOne = new Task(SessionManager.ConnectionString))
            {
                tcOne.AddParameter("@VipCardID", VipCardID);
                // A null row means the card ID is not in VS_VipCard or has no matching card type.
                var data = tcOne.SelectFirstRow(queryVipCardSql);
                if (data == null)
                    return null;

                var vt = new VipCardType();
                // Columns are copied onto VipCardType properties; Birthday travels with the same
                // row but is set on VipCard below.
                StringHelper.ConvertProperties<VipCardType>(data, vt);
                return new VipCard() { ID = VipCardID, VipType = vt, Birthday = Convert.ToDateTime(data["Birthday"]) };
            }
        }

        /// <summary>
        /// 按照具体数据计算积分
        /// </summary>
        internal static BillScore GetIntegral<T>(int VipCardID, T billData) where T : IModel
        {
            BillScore result = new BillScore();
            var vipInfo = GetVipCard(VipCardID);
            // A missing card raises an exception rather than returning zero points.
            if (vipInfo == null || vipInfo.ID <= 0)
            {
                throw new VipCustomException(VipNumberException.ReverseBalance, string.Format("会员卡异常：{0}", "未找到对应的会员信息"));
            }

            // A card type with scoring turned off returns an empty BillScore, so Cent keeps its
            // default and no details are added.
            if (!vipInfo.VipType.IsScore)
            {
                return result;
            }

            // Each registered type must have a public constructor that takes a single VipCard,
            // because Activator passes vipInfo as the only argument.
            var scoreop = Activator.CreateInstance(GetWayInstance(vipInfo.VipType.ScoreType), new object[] { vipInfo }) as ScoreWays;
            result.Cent = scoreop.GetIntegral<T>(billData);
            result.listScoreDetail = scoreop.listScoreDetail;
            return result;
        }

        /// <summary>
        /// 去除末尾0
        /// </summary>
        internal static string ClearEndZero(object value)
        {
            // Any non-decimal input, including null or a boxed double, yields an empty string.
            if(!(value is decimal))
                return string.Empty;

            string text = value.ToString();
            // Only text with a '.' is trimmed, so 100m stays "100" and its zeros are kept; 12.500m
            // becomes "12.5".
            if (text.IndexOf('.') >= 0)
            {
                text = text.TrimEnd(new char[] { '0' });
                int lastIndex = text.Length - 1;
                // After trimming, 3.00m is "3."; the dot sits at the last index, so it is cut off
                // to give "3".
                if ((lastIndex > 0) && (text.IndexOf('.') == lastIndex))
                {
                    text = text.Substring(0, lastIndex);
                }
            }
            return text;
        }
        #endregion

        #region 注册
        /// <summary>
        /// 注册积分计算方式
        /// </summary>
        private static void RegistWays()
        {
            // Dictionary.Add throws on a duplicate key, so each ScoreTypes value can be registered
            // only once.
            waysDic.Add(ScoreTypes.BillMoney, typeof(ScoreWays_TotalMoney)); //款项
            waysDic.Add(ScoreTypes.Goods, typeof(ScoreWays_Goods)); //商品明细
        }

        private static Type GetWayInstance(ScoreTypes scoreType)
        {
            if (waysDic.ContainsKey(scoreType))
            {
                return waysDic[scoreType];
            }

            // A ScoreType with no registered class is treated as a bad card setting and throws.
            throw new VipCustomException(VipNumberException.ReverseBalance, string.Format("会员卡异常：{0}", "当前会员卡积分方式设置异常"));
        }
        #endregion
    }
}
