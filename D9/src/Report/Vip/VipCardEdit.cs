/*
 * Backs a page, marked NeedLogin, for adding or editing a VIP card. On initialization it builds
 * the form record and a set of permission flags into the page context. Its web methods let the
 * client save, look up card types and partners, and recompute the flags. GetFormData picks either
 * a defaulted new record or a stored one from the Action parameter. Each check method builds a
 * VipCardBLL and delegates to it, and CheckVipCardData returns the same raw checks that
 * BindFormData combines.
 */
namespace D9.Report.Vip
{
    using Galbenia.Task;
    using Galbenia.Web.Script;
    using System;
    using System.Collections.Generic;
    using Galbenia.Web;
    using D9.Common;
    using Galbenia.Web.Ajax;
    using D9.Model;
    using Script = Galbenia.Web.Script;
    using D9.Interface.Model;
    using System.Data;

    [NeedLogin]
    public class VipCardEdit : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["LabelStyle"] = D9Settings.LabelStyle;
            Context["TotalDit"] = D9DitSettingsSession.GetDitSessionValue().TotalDit;

            BindFormData();
        }

        private void BindFormData()
        {
            // GetFormData reads pageParams directly rather than its argument, so this guard must
            // run before it is called.
            if (this.pageParams == null) { pageParams = new HashObject(); }
            IHashObject data = GetFormData(pageParams);
            Context["obj"] = data;
            //1.卡片使用权限
            int VipCardID = pageParams.GetValue<int>("VipCardID", 0);
            // The type comes from the built record, not the request. A new card with no default
            // type gets 0, which both type checks treat as true.
            int VipCardTypeID = data.GetValue<int>("VipCardTypeID", 0);

            bool isNotUsed = !CheckVipCardIsUsed(VipCardID);
            bool isScoreCard = CheckIsScoreCard(VipCardTypeID);
            bool isMoneyCard = CheckIsMoneyCard(VipCardTypeID);
            bool isBegin = !CheckIsOpened();

            Context["IsNotUsed"] = isNotUsed;
            // For example, an unused money card before opening gives IsAllowBeginMoney and
            // IsAllowMoney both true. Once opened, only IsAllowBeginMoney turns false. Once the
            // card is used, every allow flag is false.
            Context["IsAllowCent"] = isNotUsed && isScoreCard;
            Context["IsAllowBeginMoney"] = isBegin && isMoneyCard && isNotUsed;
            Context["IsAllowMoney"] = isMoneyCard && isNotUsed;
        }

        [WebMethod]
        public IResultData Save(IHashObject data)
        {
            D9.Model.Vip.VipCard vipCardModel = new D9.Model.Vip.VipCard();
            // Copies VipCardID into ID before the property conversion so the model's ID is set. A
            // missing VipCardID yields 0, and the BLL is then constructed with 0.
            data["ID"] = data.GetValue<int>("VipCardID", 0);
            StringHelper.ConvertProperties<D9.Model.Vip.VipCard>(data, vipCardModel);
            return new D9.BLL.Vip.VipCardBLL(vipCardModel.ID).Save(vipCardModel);
        }

        /// <summary>
        /// 初始化种类
        /// </summary>
        private IHashObject GetFormData(HashObject param)
        {
            IHashObject data = new HashObject();
            IHashObject vipCardType = new HashObject();
            // The comparison is ordinal and case-sensitive, so any value other than exactly "Add"
            // loads an existing card.
            string Action = pageParams.GetValue<string>("Action", "Add");
            if (Action == "Add")
            {
                data["VipCardID"] = 0;

                vipCardType = this.GetDefaultVipCardType();

                decimal iniCent = 0;

                if (vipCardType != null)
                {
                    // The default type's fields go in first, so the explicit assignments below
                    // override any keys they share. GiveCent seeds both BeginCent and CentBalance.
                    vipCardType.CopyTo(data);
                    iniCent = vipCardType.GetValue<decimal>("GiveCent", 0);
                }

                //数据库CentBalance不允许为null
                data["BeginCent"] = iniCent;
                data["CentBalance"] = iniCent;
                data["Action"] = Action;
                data["Sex"] = 3;
                //日期的默认值
                data["Birthday"] = "1980-01-01";
                data["CreateDate"] = DateTime.Now;
                data["EndDate"] = DateTime.Now;
                //数据库Status不允许为null
                data["Status"] = 1;
                //新增的金额字段赋初始值
                data["BeginMoney"] = 0;
                data["TotalMoney"] = 0;
                data["BeginStoreMoney"] = 0;
                data["TotalStoreMoney"] = 0;
                data["TotalExpenseMoney"] = 0;
                data["MoneyBalance"] = 0;

                data["Enabled"] = true;
            }
            else
            {
                // The edit path sets none of the defaults below, so any required field must come
                // from the stored card or the request parameters.
                data = GetVipCardData(pageParams.GetValue<int>("VipCardID", 0));
                // Runs after loading, so the request parameters are merged into the stored record,
                // including VipCardID and Action.
                pageParams.CopyTo(data);
            }


            return data;
        }

        [WebMethod]
        public IHashObject ExactVipCardType(IHashObject pageParam)
        {
            D9.BLL.Bill.BillParentBLL s = new D9.BLL.Bill.BillParentBLL();

            return s.ExactVipCardType(pageParam);
        }


        /// <summary>
        /// 会员卡已经使用，则不允许修改会员种类和卡成本
        /// </summary>
        private bool CheckVipCardIsUsed(int vipCardID)
        {
            // An ID of 0 means a card not yet saved, so it counts as unused without a lookup.
            if (vipCardID == 0)
            {
                return false;
            }

            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(vipCardID);
            return bll.CheckVipCardIsUsed(vipCardID);
        }

        /// <summary>
        /// 检查是否积分卡
        /// </summary>
        private bool CheckIsScoreCard(int vipCardTypeID)
        {
            // Type 0 counts as a score card, so a new card with no default type still allows cent
            // entry.
            if (vipCardTypeID == 0) { return true; }
            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(0);
            return bll.CheckIsScoreCard(vipCardTypeID);
        }

        /// <summary>
        /// 检查是否储值卡
        /// </summary>
        private bool CheckIsMoneyCard(int vipCardTypeID)
        {
            if (vipCardTypeID == 0) { return true; }
            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(0);
            return bll.CheckIsMoneyCard(vipCardTypeID);
        }

        /// <summary>
        /// Takes no card ID. BindFormData inverts the result into IsBegin, which gates the
        /// beginning money entry.
        /// </summary>
        private bool CheckIsOpened()
        {
            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(0);
            return bll.CheckIsOpened();
        }

        [WebMethod]
        public IHashObject CheckVipCardData(int vipCardID, int vipCardTypeID)
        {
            HashObject data = new HashObject();
            // Returns the separate checks rather than BindFormData's combined flags, so the caller
            // must apply the same AND rules itself.
            data["IsNotUsed"] = !CheckVipCardIsUsed(vipCardID);
            data["IsScoreCard"] = CheckIsScoreCard(vipCardTypeID);
            data["IsMoneyCard"] = CheckIsMoneyCard(vipCardTypeID);
            data["IsBegin"] = !CheckIsOpened();

            return data;
        }

        private IHashObject GetDefaultVipCardType()
        {
            // Returns whatever the BLL gives. GetFormData handles a null result by leaving the
            // initial cents at 0.
            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(0);
            return bll.GetDefaultVipCardType();
        }

        /// <summary>
        /// 获取合作方
        /// </summary>
        [WebMethod]
        public IHashObject ExactBtype(IHashObject pageParam)
        {
            D9.BLL.Bill.BillParentBLL cs = new D9.BLL.Bill.BillParentBLL();

            return cs.ExactBtype(pageParam);
        }

        /// <summary>
        /// 读取会员数据
        /// </summary>
        private IHashObject GetVipCardData(int vipCardID)
        {
            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(vipCardID);
            return bll.GetVipCardData(vipCardID);
        }
    }
}
