/*
 * Builds the data behind the member card type add/edit page and saves what the page sends back.
 * Initialize runs IniForm, which reads the "Type" page parameter. For "New" it fills a default
 * record and turns every option off. For any other value it loads the record by VipCardTypeID,
 * turns the WeekDay digit string into per-day flags, turns the stored 0/1 fields into the enable
 * switches, and decides ModifyLimit from the user id or a menu permission. The three Exact methods
 * pass lookups to BillParentBLL, and SaveData uses the same "New" test to choose between adding
 * and updating.
 */
using System;
using Galbenia.Web.Script;
using D9.BLL.Login;
using D9.Model.Vip;
using D9.Interface.Model;
using D9.Model;
using Galbenia.Web.Ajax;
using D9.BLL;
using D9.BLL.Vip;

namespace D9.Report.Vip
{
    /// <summary>
    /// 会员卡类型新增编辑页面
    /// </summary>
    [NeedLogin]
    public class VipCardTypeEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // IniForm reads pageParams and writes Context, so it runs after the base
            // initialization.
            IniForm();
        }

        private void IniForm()
        {
            //新增或修改
            string type = pageParams["Type"].ToString();
            // Only the exact string "New" means add mode; every other value, including an empty
            // one, takes the edit path below.
            Context["title"] = type == "New" ? "新增会员卡类型" : "修改会员卡类型";
            Context["DiscountDit"] = D9.Common.D9DitSettingsSession.GetDitSessionValue().DiscountDit;
            if (type == "New")
            {
                // The default record kept in DataSource uses false and 1 for its fields, while the
                // matching enable switches go straight into Context; the page gets both.
                IHashObject context = new HashObject();
                context["Type"] = type;
                context["Discount"] = 1; //折扣
                context["AutoLevelUp"] = false; //自动升级
                context["LevelUpType"] = 1; //升级方式
                context["CentUpType"] = 1; //积分升级方式
                context["GoodsScoreType"] = 1; //商品积分方式
                context["IsScore"] = false; //享有积分折扣
                context["IsPerWeek"] = false; //每周特价
                context["IsBirthDay"] = false; //生日折扣
                context["IsSpecified"] = false; //指定折扣
                context["ScoreType"] = 1; //积分比例类型
                context["IsDeduction"] = false; //允许兑换积分
                context["ULimitType"] = 1; //消费限制类型
                // Both ends of the specified-date range start at the current time, so a new type
                // begins with a zero-length range.
                context["SpecifiedStartDate"] = DateTime.Now; //指定日期开始时间
                context["SpecifiedEndDate"] = DateTime.Now;   //指定日期结束时间
                context["IsAllPay"] = true;                   //是否支持储值还款

                Context["LevelUpTypeEnab"] = false; //升级方式是否可用
                Context["LevelUpType"] = 1;          //升级方式
                Context["IsScoreEnab"] = false; //享有积分折扣
                Context["IsPerWeekEnab"] = false; //每周特价
                Context["IsBirthDayEnab"] = false; //生日折扣
                Context["IsSpecifiedEnab"] = false; //指定折扣
                Context["ScoreType"] = 1;           //积分比例类型
                Context["ULimitType"] = 1;          //消费限制类型
                Context["IsOtherGoods"] = false;     //是否使用其他商品积分折扣
                Context["IsDeduction"] = false;     //是否允许兑换积分
                Context["GoodsDataSource"] = null;   //其他商品积分折扣
                Context["DataSource"] = context;                 //默认数据
                // In add mode editing is allowed without any permission lookup.
                Context["ModifyLimit"] = true;          //修改权限用于界面控制以下信息是否可更改
                // Returning here skips the database load, the weekday expansion and the permission
                // check that follow, which only make sense for an existing record.
                return; //如果是新增则只取默认数据
            }
            VipCardTypeBLL bll = new VipCardTypeBLL();
            IHashObject DataSource = new HashObject();
            // The id arrives as a page parameter and is converted with Convert.ToInt32 before the
            // lookup.
            DataSource = bll.GetFromData(Convert.ToInt32(pageParams["VipCardTypeID"]));
            // The mode is copied into the loaded record so the page sees it beside the stored
            // fields.
            DataSource["Type"] = type;

            //获取指定日期的星期数
            string strweek = DataSource["WeekDay"].ToString();
            //有星期数
            if (strweek.Length > 0)
            {
                //轮询星期数
                for (int i = 0; i < strweek.Length; i++)
                {
                    //获取星期几
                    switch (strweek.Substring(i, 1))
                    {
                        // Each character of WeekDay is one weekday digit: "0" sets WeekSev and "1"
                        // to "6" set WeekOne to WeekSix. For example, "135" sets WeekOne, WeekThr
                        // and WeekFiv. Other characters are ignored, and days that are not listed
                        // get no key at all rather than false.
                        case "0":
                            DataSource["WeekSev"] = true;
                            break;
                        case "1":
                            DataSource["WeekOne"] = true;
                            break;
                        case "2":
                            DataSource["WeekTwo"] = true;
                            break;
                        case "3":
                            DataSource["WeekThr"] = true;
                            break;
                        case "4":
                            DataSource["WeekFou"] = true;
                            break;
                        case "5":
                            DataSource["WeekFiv"] = true;
                            break;
                        case "6":
                            DataSource["WeekSix"] = true;
                            break;
                    }
                }
            }
            //是否自动升级
            Context["LevelUpTypeEnab"] = DataSource.GetValue<int>("AutoLevelUp", 0) == 1 ? true : false;
            // The stored flags are integers; only the value 1 turns a switch on, and a missing key
            // counts as 0.
            Context["IsScoreEnab"] = DataSource.GetValue<int>("IsScore", 0) == 1 ? true : false;   //享有积分折扣
            Context["IsPerWeekEnab"] = DataSource.GetValue<int>("IsPerWeek", 0) == 1 ? true : false;  //每周特价
            Context["IsBirthDayEnab"] = DataSource.GetValue<int>("IsBirthDay", 0) == 1 ? true : false; //生日特价
            Context["IsSpecifiedEnab"] = DataSource.GetValue<int>("IsSpecified", 0) == 1 ? true : false; //指定特价
            // These three values are passed through as stored, with no default if the key is
            // missing.
            Context["LevelUpType"] = DataSource["LevelUpType"]; //升级方式
            Context["ScoreType"] = DataSource["ScoreType"];  //积分比例类型
            Context["ULimitType"] = DataSource["ULimitType"]; //消费限制类型
            Context["IsOtherGoods"] = DataSource.GetValue<int>("IsOtherGoods", 0) == 1 ? true : false; //是否使用其他商品积分折扣
            Context["IsDeduction"] = DataSource.GetValue<int>("IsDeduction", 0) == 1 ? true : false; //是否允许兑换积分
            Context["GoodsDataSource"] = DataSource["GoodsDataSource"]; //其他商品积分折扣
            Context["DataSource"] = DataSource;                 //需要修改的数据
            // Menu 5002 is the same id that the card type list page returns from GetMenuId.
            IHashObject Limit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, 5002);
            // User id 1 may always modify. Everyone else needs key "2030110" in the menu limits,
            // and a missing key means no. This is the same number the list page uses for its
            // ModifyLimit.
            if (BLL.SessionManager.GetLoginUser().UserId == 1)
            {
                Context["ModifyLimit"] = true;
            }
            else
            {
                Context["ModifyLimit"] = Limit.GetValue<Boolean>("2030110", false);          //修改权限用于界面控制以下信息是否可更改
            }
        }
        /// <summary>
        /// 精确匹配往来单位
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            // Each Exact method hands the page's request to the matching BillParentBLL lookup and
            // returns its result unchanged.
            BLL.Bill.BillParentBLL bill = new BLL.Bill.BillParentBLL();
            return bill.ExactBtype(pageParam);
        }

        /// <summary>
        /// 精确匹配商品
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactPtype(IHashObject pageParam)
        {
            return new BLL.Bill.BillParentBLL().ExactPtype(pageParam);
        }

        /// <summary>
        /// 精确匹配代理商类型
        /// </summary>
        /// <param name="pageParam"></param>
        /// <returns></returns>
        [WebMethod, NeedSyncProxy]
        public IHashObject ExactAtype(IHashObject pageParam)
        {
            return new BLL.Bill.BillParentBLL().ExactAtype(pageParam);
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        [WebMethod]
        public IResultData SaveData(VipCardType model, string type)
        {
            IResultData result = new ResultData();
            VipCardTypeBLL bll = new VipCardTypeBLL();
            // As in IniForm, only "New" adds; any other type string sends the model to Update.
            if (type == "New")
            {
                //新增
                result = bll.Add(model);
            }
            else
            {
                //编辑
                result = bll.Update(model);
            }

            return result;
        }
    }
}
