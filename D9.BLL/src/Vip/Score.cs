/*
 * Computes member points for a bill in two ways and adds one score entry per scored portion to the
 * inherited listScoreDetail. ScoreWays_Goods reads the bill's lines by reflection and drops gift
 * lines. It then matches each line to a per-goods or per-goods-type rule of the card type, groups
 * the lines by matched rule and scores each group as floor(amount ÷ rule amount) × rule points.
 * ScoreWays_TotalMoney instead scores the bill's Total minus Privilege against the card type's
 * BillTotal and BillCent. Both apply a reward multiplier from Score_Rewarded to positive results,
 * and both negate the recorded points for SaleBackBill while returning the positive figure.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Common;
using D9.Model;
using D9.Model.Bill;
using D9.Model.Vip;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;

namespace D9.BLL.Vip
{
    /// <summary>
    /// 根据商品积分
    /// </summary>
    public class ScoreWays_Goods : ScoreWays
    {
        /// <summary>
        /// These names are looked up with Type.GetField, so the bill object must expose them as
        /// public fields, not properties.
        /// </summary>
        private string detailsName = "Details";
        private string billTypeName = "BillType";
        private string giftName = "Gift";
        //查询商品类别
        private string queryGoodsTypeSql = "SELECT a.GoodsTypeID, b.Path FROM dbo.BD_Goods a INNER JOIN dbo.BD_Goods_Type b ON a.GoodsTypeID = b.GoodsTypeID WHERE a.GoodsID = @GoodsID";
        //查询按商品
        private string queryGoodsScoreSql = "SELECT Total, Cent, GoodsID FROM dbo.VS_GoodsScore WHERE VipCardTypeID = @VipCardTypeID";
        //查询按商品分类
        private string queryGoodsTypeScoreSql = "SELECT Total, Cent, a.GoodsID, b.Path, b.TypeName FROM dbo.VS_GoodsScore a INNER JOIN dbo.BD_Goods_Type b ON a.GoodsID = b.GoodsTypeID\r\n                                                  WHERE a.VipCardTypeID = @VipCardTypeID";

        /// <summary>
        /// Remark template for lines with no matching rule. GetSameTypeIntegral fills it with the
        /// other-goods amount, its points and the reward description.
        /// </summary>
        private string otherGoodsCentDesc = "按其他商品每次消费积分，每消费{0}元，积{1}分，{2}。";

        /// <summary>
        /// 按商品积分构造函数
        /// </summary>
        public ScoreWays_Goods(VipCard vipinfo)
            : base(vipinfo)
        {
            this.VipInfo = vipinfo;
        }

        /// <summary>
        /// 获取要积的分数
        /// </summary>
        /// <param name="data">数据源</param>
        internal override int GetIntegral<T>(T data)
        {
            //判断是否是设置异常
            if (VipInfo.VipType.GoodsScoreType == GoodsScoreTypes.Null)
            {
                // Checked first, so a misconfigured card type fails before any reflection or
                // database work.
                throw new VipCustomException(VipNumberException.CardError, string.Format("会员卡异常：{0}", "当前会员卡积分方式设置异常"));
            }

            var model = GetDetail<T>(data);

            return GetIntegralTotal(model);
        }

        /// <summary>
        /// 计算单据商品明细的积分总数
        /// </summary>
        private int GetIntegralTotal(Goods_ScoreWay_Model model)
        {
            //判断明细是否为空
            if (model.Details.Count == 0)
            {
                // An empty bill earns nothing and adds no score entry, and no Task is opened.
                return 0;
            }

            try
            {
                // One Task serves every rule and goods-type query of this calculation and is
                // disposed at the end.
                using (Task task = new Task(SessionManager.ConnectionString))
                {
                    int onEntGoodsScore = 0;
                    //判断是否是按商品积分，
                    bool isGoodsScore = VipInfo.VipType.GoodsScoreType == GoodsScoreTypes.Goods;
                    //读取积分规则
                    DataTable dtScoreSet = GetScoreSetting(task, isGoodsScore);
                    //获取活动
                    string rewardDesc = string.Empty;
                    // Fetched once and applied to every group, so all groups share the same
                    // multiplier and reward text.
                    decimal rewardTimes = new Score_Rewarded(VipInfo).GetCentReward(ref rewardDesc);

                    // With no rules for this card type, all lines form one group. Its first line's
                    // ScoreGoodsID decides the branch taken in GetSameTypeIntegral.
                    if (dtScoreSet == null || dtScoreSet.Rows.Count == 0)
                    {
                        onEntGoodsScore += GetSameTypeIntegral(model, model.Details, rewardDesc, rewardTimes);
                    }
                    else
                    {
                        // This pass must finish before grouping, because GetScoreCalcType sets
                        // ScoreGoodsID, the grouping key. A line with no matching rule keeps its
                        // existing ScoreGoodsID.
                        foreach (ScoreDetail s in model.Details)
                        {
                            //获取商品分类及路径
                            GetGoodsType(task, s, isGoodsScore);

                            //判断该商品是否满足按商品或分类积分
                            GetScoreCalcType(s, dtScoreSet, isGoodsScore);
                        }

                        //分组
                        List<ScoreDetail> goneDetails = new List<ScoreDetail>();
                        //计算积分
                        foreach (ScoreDetail detail in model.Details)
                        {
                            // goneDetails stops a rule from being scored twice. For example, lines
                            // with ScoreGoodsID 5, 0, 5 form the groups {5, 5} and {0}, and each
                            // group is floored separately, so amounts are never pooled across
                            // rules.
                            if (goneDetails.Exists(c => { return c.ScoreGoodsID == detail.ScoreGoodsID; }) == false)
                            {
                                //筛选所有相同分组的商品
                                var list = model.Details.FindAll(c => { return c.ScoreGoodsID == detail.ScoreGoodsID; });
                                //计算积分
                                onEntGoodsScore += GetSameTypeIntegral(model, list, rewardDesc, rewardTimes);

                                goneDetails.AddRange(list);
                            }
                        }
                    }
                    return onEntGoodsScore;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a VipCustomException from deeper calls, is rethrown as
                // a CardError that keeps only the original message.
                throw new VipCustomException(VipNumberException.CardError, string.Format("积分计算异常：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 反射读取单据数据，转换为积分明细模型
        /// </summary>
        public Goods_ScoreWay_Model GetDetail<T>(T data)
        {
            Goods_ScoreWay_Model model = new Goods_ScoreWay_Model();

            // A null bill yields a model with no lines, which GetIntegralTotal turns into 0
            // points.
            if (data == null) return model;

            Type type = data.GetType();

            // BillType is read only when it is declared as int. Otherwise BillTypeID keeps its
            // initial value.
            FieldInfo field = type.GetField(billTypeName);
            if (field != null && field.FieldType == typeof(int))
            {
                object value = field.GetValue(data);
                model.BillTypeID = (BillType)value;
            }

            field = type.GetField(detailsName);
            // Details must be a generic type such as a List. Any other field type, or no field at
            // all, leaves the model without lines.
            if (field == null || field.FieldType.IsGenericType == false)
            {
                return model;
            }

            object objDetails = field.GetValue(data);
            // Only public fields of ScoreDetail are copied; its properties are not.
            FieldInfo[] fields = typeof(ScoreDetail).GetFields();

            System.Collections.IEnumerable objFieldInfos = objDetails as System.Collections.IEnumerable;

            Type t = null;
            foreach (object v in objFieldInfos)
            {
                // The line type is taken from the first element and reused for the rest, so all
                // elements must share that type.
                if (t == null) t = v.GetType();

                FieldInfo _giftField = t.GetField(this.giftName);

                if (_giftField != null && _giftField.FieldType == typeof(bool))
                {
                    bool _gift = Convert.ToBoolean(_giftField.GetValue(v));

                    // Gift lines are skipped, so free items never add to the scored amount.
                    if (_gift == true)
                    {
                        continue;
                    }
                }

                ScoreDetail detail = new ScoreDetail();

                foreach (FieldInfo fieldinfo in fields)
                {
                    // Fields are matched by name. ScoreDetail fields with no same-named public
                    // field on the line keep their defaults. A matched value must be assignable to
                    // the ScoreDetail field's type, or SetValue throws.
                    FieldInfo detailField = t.GetField(fieldinfo.Name);

                    if (detailField == null) continue;

                    fieldinfo.SetValue(detail, detailField.GetValue(v));
                }
                model.Details.Add(detail);
            }
            return model;
        }

        /// <summary>
        /// 读取会员卡设置
        /// </summary>
        /// <param name="isGoodsScore">true：按商品积分，false：按商品类别积分</param>
        /// <returns></returns>
        private DataTable GetScoreSetting(Task task, bool isGoodsScore)
        {
            task.AddParameter("@VipCardTypeID", VipInfo.VipType.VipCardTypeID);
            // In goods-type mode the GoodsID column holds a goods type ID, because
            // VS_GoodsScore.GoodsID is joined to BD_Goods_Type.GoodsTypeID. Only that query also
            // returns Path and TypeName.
            return task.ExecuteSQL(isGoodsScore ? queryGoodsScoreSql : queryGoodsTypeScoreSql);
        }

        /// <summary>
        /// 单据不同类型的商品积分
        /// </summary>
        private int GetSameTypeIntegral(Goods_ScoreWay_Model model, List<ScoreDetail> list, string rewardDesc, decimal rewardTimes)
        {
            int onEntGoodsScore = 0;
            decimal onEntTotal = 0m;
            // ScoreGoodsID 0 marks lines with no matching rule. They score only when the card type
            // enables other goods and has a non-zero OtherTotal and OtherCent; otherwise the group
            // gets 0 and no entry.
            if (list[0].ScoreGoodsID == 0)
            {
                if (VipInfo.VipType.IsOtherGoods == false || VipInfo.VipType.OtherTotal == 0 || VipInfo.VipType.OtherCent == 0)
                {
                    return onEntGoodsScore;
                }
            }
            //会员卡管理里的积分方式
            string scoreRemark = list[0].ScoreGoodsID == 0 ? otherGoodsCentDesc : EnumDescription.GetFieldText(VipInfo.VipType.GoodsScoreType);
            if (list[0].ScoreGoodsID == 0)
            {
                scoreRemark = string.Format(scoreRemark, ScoreWayManager.ClearEndZero(VipInfo.VipType.OtherTotal), VipInfo.VipType.OtherCent, rewardDesc);
            }
            else if (string.IsNullOrWhiteSpace(list[0].Path))
            {
                // An empty Path means goods mode, whose template gets three values. Goods-type
                // mode below puts the type name first, for four values in all.
                scoreRemark = string.Format(scoreRemark, ScoreWayManager.ClearEndZero(list[0].ScoreTotal), list[0].ScoreCent, rewardDesc);
            }
            else
            {
                scoreRemark = string.Format(scoreRemark, list[0].CentDesc, ScoreWayManager.ClearEndZero(list[0].ScoreTotal), list[0].ScoreCent, rewardDesc);
            }

            //获取总额
            foreach (ScoreDetail detail in list)
            {
                //累加需要积分的金额
                onEntTotal += detail.DiscTotal;
            }

            //设置后的总额
            decimal t = list[0].ScoreGoodsID == 0 ? VipInfo.VipType.OtherTotal : list[0].ScoreTotal;
            //设置后的积分
            decimal sc = list[0].ScoreGoodsID == 0 ? VipInfo.VipType.OtherCent : list[0].ScoreCent;

            //为0不积分
            if (t == 0 || sc == 0)
            {
                // A rule with a zero amount or zero points earns nothing and records no entry,
                // which also prevents a division by zero.
                return onEntGoodsScore;
            }

            //开始计算总共能积多少分，（总额÷设置额度）× 积分
            onEntGoodsScore += Convert.ToInt32(Math.Floor(onEntTotal / t) * sc);

            //销售积分时，乘以活动倍数
            if ((onEntGoodsScore > 0 && rewardTimes != 1))
            {
                // Example: lines totalling 250 under a rule of 100 and 3 points give floor(2.5) ×
                // 3 = 6, and a multiplier of 1.5 then gives floor(9) = 9. A group below the rule
                // amount scores 0 and skips the multiplier.
                onEntGoodsScore = Convert.ToInt32(Math.Floor(rewardTimes * onEntGoodsScore));
            }

            // One entry is recorded per group that reaches this point, even when its points are 0.
            // It holds the group's rule ID and summed amount.
            VipCardScoreDetail scoreDetail = new VipCardScoreDetail()
            {
                ScoreRemark = scoreRemark,
                Cent = onEntGoodsScore,
                GoodsID = list[0].ScoreGoodsID,
                Total = onEntTotal
            };

            // Only the recorded entry is negated for a sales return; the method's return value
            // stays positive.
            if (model.BillTypeID == BillType.SaleBackBill)//单据类型 
            {
                scoreDetail.Cent *= -1;
            }

            // The record type follows the card's mode, including for the other-goods group.
            scoreDetail.RecordType = VipInfo.VipType.GoodsScoreType == GoodsScoreTypes.Goods
                                           ? ScoreRecordType.GoodsScore
                                           : ScoreRecordType.GoodsTypeScore;

            listScoreDetail.Add(scoreDetail);

            return onEntGoodsScore;
        }

        /// <summary>
        /// 获取商品分类
        /// 如果是按商品积分：直接使用商品ID
        /// 如果是按商品类别积分：查询当前商品的类别及类别路径
        /// </summary>
        /// <param name="task">数据源</param>
        /// <param name="detail">商品明细</param>
        /// <param name="isGoodsScore">积分方式：true：按商品积分，false：按商品类别积分</param>
        private void GetGoodsType(Task task, ScoreDetail detail, bool isGoodsScore)
        {
            if (isGoodsScore == false)
            {
                // Goods-type mode looks up the line's type and its Path on the shared Task.
                task.AddParameter("@GoodsID", detail.GoodsID);
                IHashObject data = task.SelectFirstRow(queryGoodsTypeSql);
                // If no goods row is found, GoodsTypeID and Path keep their current values.
                if (data == null) return;
                detail.GoodsTypeID = Convert.ToInt32(data["GoodsTypeID"]);
                detail.Path = Convert.ToString(data["Path"]);
            }
            else
            {
                // Goods mode reuses the goods ID, so the filter in GetScoreCalcType compares it
                // with the rule table's GoodsID column.
                detail.GoodsTypeID = detail.GoodsID;
            }
        }

        /// <summary>
        /// 判断该商品是否满足按商品或分类积分
        /// </summary>
        private void GetScoreCalcType(ScoreDetail detail, DataTable dtScoreSet, bool isGoodsScore)
        {
            System.Text.StringBuilder filter = new StringBuilder();
            // The filter matches an exact ID. In goods-type mode it also matches any rule whose
            // Path is a prefix of the line's Path; for example, a line path 001002 matches rule
            // paths 001 and 001002.
            filter.AppendFormat("GoodsID={0}", detail.GoodsTypeID);
            if (isGoodsScore == false)
            {
                filter.AppendFormat(" OR '{0}' Like Path+'%'", detail.Path);
            }
            DataRow[] rowArray = dtScoreSet.Select(filter.ToString());
            // When no rule matches, the line's score fields are left untouched.
            if (rowArray == null || rowArray.Length == 0) return;
            //取路径最短（最上级）的积分设置
            DataRow maxRow = dtScoreSet.NewRow();

            maxRow.ItemArray = rowArray[0].ItemArray;

            for (int i = 1; i < rowArray.Length; i++)
            {
                // The shortest Path wins, so with matches 001 and 001002 the rule for 001 applies.
                // When lengths are equal, the first match is kept.
                if (rowArray[i]["Path"].ToString().Length < maxRow["Path"].ToString().Length)
                {
                    maxRow.ItemArray = rowArray[i].ItemArray;
                }
            }
            //记录
            detail.ScoreGoodsID = Convert.ToInt32(maxRow["GoodsID"]);
            detail.ScoreTotal = Convert.ToDecimal(maxRow["Total"]);
            detail.ScoreCent = Convert.ToInt32(maxRow["Cent"]);

            if (isGoodsScore == false)
            {
                // The type name becomes the first value of this group's remark.
                detail.CentDesc = Convert.ToString(maxRow["TypeName"]);
            }
        }
    }

    /// <summary>
    /// 按单据销售总金额积分
    /// </summary>
    public class ScoreWays_TotalMoney : ScoreWays
    {
        private string totalName = "Total";
        private string favourName = "Privilege";
        private string billTypeName = "BillType";

        /// <summary>
        /// 按销售总金额积分构造函数
        /// </summary>
        public ScoreWays_TotalMoney(VipCard vipinfo)
            : base(vipinfo)
        {
            this.VipInfo = vipinfo;
        }

        internal override int GetIntegral<T>(T data)
        {
            // Both settings must be non-zero, which also guards the division below.
            if (VipInfo.VipType.BillTotal == 0 || VipInfo.VipType.BillCent == 0)
            {
                throw new VipCustomException(VipNumberException.CardError, string.Format("会员卡异常：{0}", "当前会员卡积分方式设置异常"));
            }

            //反射生成类
            var model = GetTotal<T>(data);

            //开始计算总共能积多少分，（总额÷设置额度）× 积分
            int centCount = Convert.ToInt32(Math.Floor(model.TotalMoney / VipInfo.VipType.BillTotal) * VipInfo.VipType.BillCent);

            //读取当前时间对应活动的积分倍数
            string rewardDesc = string.Empty;
            decimal rewardTimes = new Score_Rewarded(VipInfo).GetCentReward(ref rewardDesc);

            //会员卡管理里的积分方式
            string scoreRemark = EnumDescription.GetFieldText(VipInfo.VipType.ScoreType);
            // Three values: the bill amount setting without trailing zeros, its points and the
            // reward description.
            scoreRemark = string.Format(scoreRemark, ScoreWayManager.ClearEndZero(VipInfo.VipType.BillTotal), VipInfo.VipType.BillCent, rewardDesc);

            //销售积分时，乘以活动倍数
            if ((centCount > 0 && rewardTimes != 1))
            {
                // Example: Total 1000 less Privilege 120 gives 880. With BillTotal 100 and
                // BillCent 2 that is floor(8.8) × 2 = 16, and a multiplier of 2 makes 32.
                centCount = Convert.ToInt32(Math.Floor(rewardTimes * centCount));
            }

            // Only the stored entry is negative for SaleBackBill, and the method returns the
            // positive count. Total records the net amount.
            listScoreDetail.Add(new VipCardScoreDetail()
            {
                Cent = model.BillTypeID == BillType.SaleBackBill ? -centCount : centCount,
                ScoreRemark = scoreRemark,
                RecordType = ScoreRecordType.Turnover,
                Total = model.TotalMoney
            });

            return centCount;
        }

        private TotalMoney_ScoreWays_Model GetTotal<T>(T data)
        {
            TotalMoney_ScoreWays_Model model = new TotalMoney_ScoreWays_Model();

            if (data == null) return model;

            Type type = data.GetType();

            FieldInfo field = type.GetField(billTypeName);
            if (field != null && field.FieldType == typeof(int))
            {
                model.BillTypeID = (BillType)field.GetValue(data);
            }

            field = type.GetField(totalName);
            // Total must be a decimal field; otherwise TotalMoney keeps its initial value and
            // Privilege is not read.
            if (field == null || field.FieldType != typeof(decimal))
            {
                return model;
            }

            model.TotalMoney = Convert.ToDecimal(field.GetValue(data));

            field = type.GetField(favourName);
            // Without a decimal Privilege field, the gross Total is scored.
            if (field == null || field.FieldType != typeof(decimal))
            {
                return model;
            }

            model.TotalMoney = model.TotalMoney - Convert.ToDecimal(field.GetValue(data));

            return model;
        }
    }
}
