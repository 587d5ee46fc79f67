/*
 * Tests two VIP score classes: ScoreWays_Goods, which builds score details from a bill object
 * carrying BillType and Details and rejects a card type without a goods score mode, and
 * Score_Rewarded, which picks a card's reward multiplier and describes the rule that gave it.
 */
using System;
using System.Collections.Generic;
using D9.BLL.Vip;
using D9.Model.Bill;
using D9.Model.Vip;
using Xunit;

namespace D9.Tests.BLL
{
    public class VipScoreTests
    {
        /// <summary>
        /// GetDetail is given this test-only type rather than a D9 bill model, with just the fields
        /// the goods score reads.
        /// </summary>
        public class SampleRow
        {
            public int GoodsID;
            public decimal DiscTotal;
            public bool Gift;
        }

        public class SampleBill
        {
            public int BillType;
            public List<SampleRow> Details;
        }

        /// <summary>
        /// Card 1 whose type sets only the goods score mode, so each test varies that mode alone.
        /// </summary>
        private static ScoreWays_Goods GoodsWay(GoodsScoreTypes type)
        {
            return new ScoreWays_Goods(new VipCard { ID = 1, VipType = new VipCardType { GoodsScoreType = type } });
        }

        [Fact]
        public void GoodsScoreReadsTheBillTypeAndLeavesGiftRowsOut()
        {
            SampleBill bill = new SampleBill
            {
                BillType = (int)BillType.SaleBackBill,
                Details = new List<SampleRow>
                {
                    new SampleRow { GoodsID = 1, DiscTotal = 10m },
                    new SampleRow { GoodsID = 2, DiscTotal = 5m, Gift = true }
                }
            };

            Goods_ScoreWay_Model model = GoodsWay(GoodsScoreTypes.Goods).GetDetail(bill);

            Assert.Equal(BillType.SaleBackBill, model.BillTypeID);
            // The gift row, goods 2, is left out, leaving only goods 1 with 10.
            ScoreDetail row = Assert.Single(model.Details);
            Assert.Equal(1, row.GoodsID);
            Assert.Equal(10m, row.DiscTotal);
        }

        [Fact]
        public void CardTypeWithoutGoodsScoreModeIsACardError()
        {
            VipCustomException ex = Assert.Throws<VipCustomException>(
                () => GoodsWay(GoodsScoreTypes.Null).GetIntegral(new Goods_ScoreWay_Model()));
            // GoodsScoreTypes.Null is refused with the CardError code.
            Assert.Equal(VipNumberException.CardError, ex.Code);
        }

        [Fact]
        public void LargestRewardMultiplierWinsAndNamesItsRule()
        {
            DateTime today = DateTime.Today;
            // Both rules apply today: the birthday, 30 years back, falls today with multiplier 2,
            // and today lies inside the specified range from yesterday to tomorrow with multiplier
            // 3.
            VipCard card = new VipCard
            {
                ID = 1,
                Birthday = today.AddYears(-30),
                VipType = new VipCardType
                {
                    IsBirthDay = true,
                    BirthDayMul = 2m,
                    IsSpecified = true,
                    SpecifiedMul = 3m,
                    SpecifiedStartDate = today.AddDays(-1),
                    SpecifiedEndDate = today.AddDays(1)
                }
            };
            string desc = null;

            // 3 beats 2, so the specified-date rule wins.
            Assert.Equal(3m, new Score_Rewarded(card).GetCentReward(ref desc));
            // The description names the winning rule with its date range and multiplier.
            Assert.Equal(string.Format("指定日期({0:yyyy-MM-dd}到{1:yyyy-MM-dd})3倍积分奖励", today.AddDays(-1), today.AddDays(1)), desc);
        }

        [Fact]
        public void NoRewardRuleGivesMultiplierOneAndTheNoRewardText()
        {
            string desc = null;
            // A card type with no reward rule switched on.
            VipCard card = new VipCard { ID = 1, VipType = new VipCardType() };

            Assert.Equal(1m, new Score_Rewarded(card).GetCentReward(ref desc));
            Assert.Equal("无积分奖励", desc);
        }
    }
}
