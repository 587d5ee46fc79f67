/*
 * Works out the extra points multiplier for a VIP card from three promotions: a weekly day, the
 * member's birthday and a date range. Each matcher returns its configured multiplier, or 1 when
 * the promotion is off or does not match. GetCentReward keeps the largest of the three and fills
 * in a description of that reward. GetRewarded returns the same largest value, but only after
 * Begin has checked that the card exists and has scoring enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D9.Model;
using D9.Model.Vip;
using D9.Common;
using D9.DAL;
using Galbenia.Task;
using Galbenia.Web.Script;

namespace D9.BLL.Vip
{
    /// <summary>
    /// 积分奖励规则
    /// </summary>
    public class Score_Rewarded
    {
        private VipCard _VipInfo;
        /// <summary>
        /// Cached from the card at construction; the matchers read promotion settings from here.
        /// </summary>
        private VipCardType _VipType;

        /// <summary>
        /// 基类初始化
        /// </summary>
        private void Begin()
        {
            // Only GetRewarded calls this check, so GetCentReward works even for a card with
            // scoring disabled.
            if (_VipInfo == null || _VipInfo.ID <= 0)
            {
                throw new VipCustomException(VipNumberException.ReverseBalance, string.Format("会员卡异常：{0}", "未找到对应的会员信息"));
            }

            if (!_VipInfo.VipType.IsScore)
            {
                throw new VipCustomException(VipNumberException.ReverseBalance, string.Format("会员卡异常：{0}", "当前会员卡未启用积分系统"));
            }
        }

        /// <summary>
        /// 有参构造函数
        /// </summary>
        public Score_Rewarded(VipCard vipinfo)
        {
            this._VipInfo = vipinfo;
            // Dereferences vipinfo at once, so a null card throws here rather than in Begin.
            this._VipType = vipinfo.VipType;
        } //end

        /// <summary>
        /// 获取额外奖励积分[增加奖励类型返回]
        /// </summary>
        public decimal GetCentReward(ref string rewardDesc)
        {
            #region 逻辑

            var list = new List<RewordDicretory>();
            list.Add(new RewordDicretory() { Type = RewordType.WeekRewared, Times = this.WeekMatching() });
            list.Add(new RewordDicretory() { Type = RewordType.BirthdayRewared, Times = this.BirthdayMatching() });
            list.Add(new RewordDicretory() { Type = RewordType.SpecifiedDayRewared, Times = this.DayMatching() });
            // Max uses RewordDicretory's comparison; on a tie the earlier entry is kept, so week 2
            // and birthday 2 yield WeekRewared.
            var maxRword = list.Max();

            // A multiplier of exactly 1 means nothing matched, so it maps to NoneRewared; a
            // setting such as 0.5 is also treated as no reward.
            RewordType rewordType = maxRword.Times > 1 ? maxRword.Type : RewordType.NoneRewared;
            // The enum's description text is used as a format string whose placeholders are filled
            // in below.
            rewardDesc = EnumDescription.GetFieldText(rewordType);
            // Drops trailing zeros from the multiplier, so 2.00 shows as "2" and 1.50 as "1.5".
            String sTimes = ScoreWayManager.ClearEndZero(maxRword.Times);
            switch (rewordType)
            {
                case RewordType.WeekRewared: //如果是周优化奖励
                    //获取今天是一周的第几天
                    WeekDay thisDay;
                    // DayOfWeek's number (0 for Sunday) is parsed as a numeric WeekDay value to
                    // get that day's display text.
                    Enum.TryParse<WeekDay>(Convert.ToString((int)DateTime.Now.DayOfWeek), out thisDay);
                    rewardDesc = string.Format(rewardDesc, EnumDescription.GetFieldText(thisDay), sTimes);
                    break;

                case RewordType.BirthdayRewared: //生日
                    rewardDesc = string.Format(rewardDesc, sTimes); 
                    break;

                case RewordType.SpecifiedDayRewared:  //特定日期
                    rewardDesc = string.Format(rewardDesc, this._VipType.SpecifiedStartDate.ToString("yyyy-MM-dd")
                                                         , this._VipType.SpecifiedEndDate.ToString("yyyy-MM-dd"), sTimes);
                    break;
            }

            // Returns 1 when no reward applies, so a caller can multiply by the result
            // unconditionally.
            return maxRword.Times;
            #endregion
        }

        /// <summary>
        /// 获取额外奖励积分
        /// </summary>
        public decimal GetRewarded()
        {
            this.Begin();

            #region 逻辑

            return (new List<decimal>() { this.WeekMatching(), this.BirthdayMatching(), this.DayMatching() }.ToArray()).Max();
            #endregion
        }

        
        /// <summary>
        /// 周优化设置
        /// 会员积分消费+周优化设置额外增加积分
        /// </summary>
        private decimal WeekMatching()
        {
            // WeekDay is stored as text; Contains looks for the day digit, so a setting like
            // "1,3,5" matches Wednesday (3).
            int everyWeekDay = (int)DateTime.Now.DayOfWeek; 
            if (!this._VipType.IsPerWeek)
            {
                return 1;
            }
            if (this._VipType.WeekDay.Contains(everyWeekDay.ToString()))
            {
                return this._VipType.PerWeekMul;
            }

            return 1;
        }

        /// <summary>
        /// 会员生日联用
        /// </summary>
        private decimal BirthdayMatching()
        {
            if (!this._VipType.IsBirthDay)
            {
                return 1;
            }

            DateTime nowDate = DateTime.Now;
            DateTime BirthDate = this._VipInfo.Birthday;

            // Only month and day are compared, so the year is ignored; a Feb 29 birthday matches
            // only in leap years.
            if (BirthDate.Month.Equals(nowDate.Month) && BirthDate.Day.Equals(nowDate.Day))
            {
                return this._VipType.BirthDayMul;
            }
            return 1;
        }

        /// <summary>
        /// 特定指定日期消费额联被
        /// </summary>
        private decimal DayMatching()
        {
            if (!this._VipType.IsSpecified)
            {
                return 1;
            }

            DateTime nowDate = DateTime.Now;
            DateTime dbStartDate = this._VipType.SpecifiedStartDate;
            DateTime dbEndDate = this._VipType.SpecifiedEndDate;

            //如果当前时间大于等于开始日期并且小于或等于结束日期
            if (DateTime.Compare(nowDate.Date, dbStartDate.Date) >= 0 && DateTime.Compare(nowDate.Date, dbEndDate.Date) <= 0)
            {
                return this._VipType.SpecifiedMul;
            }

            return 1;
        }
    } //@Class End

    #region 临时私有类
    /// <summary>
    /// 用于计算奖励时间大小
    /// </summary>
    class RewordDicretory : IComparable<RewordDicretory>
    {
        public RewordType Type
        { get; set; }

        public decimal Times
        { get; set; }

        /// <summary>
        /// Orders only by Times; Type plays no part, which is why Max returns the largest
        /// multiplier.
        /// </summary>
        int IComparable<RewordDicretory>.CompareTo(RewordDicretory other)
        {
            if (other.Times > this.Times)
                return -1;

            else if (other.Times == this.Times)
                return 0;

            return 1;
        }
    }
    #endregion

}
