/*
 * Serves a paged list of VIP cards, plus two web methods that delete a card or change its status.
 * GetSysPlan supplies the default match flags and status values. DataSource forwards every filter
 * in the request hash to the UP_VS_VipCardList stored procedure. InitializeContext stores the
 * current operator's permission results in Context. Each web method builds a VipCardBLL for the
 * given card ID and returns that object's result unchanged.
 */
namespace D9.Report.Vip
{
    using Galbenia.Task;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using System;
    using Galbenia.Web;
    using D9.BLL;
    using D9.BLL.Login;
    using D9.Interface.Model;
    using System.Data;
    using D9.Common;
    using Script = Galbenia.Web.Script;

    [NeedLogin]
    public class VipCardList : ReportParent
    {
        public override void InitializeContext()
        {
            BindOtherLimit();
        }

        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// These defaults equal the fallbacks DataSource uses when a key is absent, for every match
        /// flag and for Status and IsOverdue, so a missing key and the plan default query the same
        /// way.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            HashObject hash = new HashObject();
            //精确查询和模糊查询
            hash["VipCardNOMatch"] = 1;
            hash["VipNameMatch"] = 0;
            hash["CardHolderMatch"] = 0;
            hash["IDNOMatch"] = 1;
            hash["TelMatch"] = 0;
            hash["AddressMatch"] = 0;
            hash["EmailMatch"] = 0;
            hash["RemarkMatch"] = 0;
            hash["Status"] = 0;
            hash["IsOverdue"] = 0;

            return hash;
        }

        protected override int GetMenuId()
        {
            return 5003;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The delegate runs for each page request. It reads each filter from the request hash
            // with a fallback, adds it as a procedure parameter, and wraps the resulting table in
            // an IResultData.
            GridSpPagerSource source = new GridSpPagerSource(pageParams, delegate(IHashObject re, DbHelper task)
            {
                // 执行存储过程
                IResultData data = StructureMap.ObjectFactory.GetInstance<IResultData>();

                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));

                task.AddParameter("@VipCardNOMatch", re.GetValue<int>("VipCardNOMatch", 1));
                task.AddParameter("@VipCardNo", re.GetValue<string>("VipCardNo", string.Empty));
                task.AddParameter("@VipCardTypeID", re.GetValue<string>("VipCardTypeID", string.Empty));

                task.AddParameter("@VipNameMatch", re.GetValue<int>("VipNameMatch", 0));
                task.AddParameter("@VipName", re.GetValue<string>("VipName", string.Empty));
                task.AddParameter("@CardHolderMatch", re.GetValue<int>("CardHolderMatch", 0));
                task.AddParameter("@CardHolder", re.GetValue<string>("CardHolder", string.Empty));

                task.AddParameter("@IDNOMatch", re.GetValue<int>("IDNOMatch", 1));
                task.AddParameter("@IDNO", re.GetValue<string>("IDNO", string.Empty));

                // Birthdays are sent as month-day strings. The fallbacks 01-01 and 12-31 span the
                // whole year, so no birthday range narrows the query unless the request sets one.
                task.AddParameter("@VipBirthdayBegin", re.GetValue<string>("VipBirthdayBegin", "01-01"));
                task.AddParameter("@VipBirthdayEnd", re.GetValue<string>("VipBirthdayEnd", "12-31"));

                task.AddParameter("@TelMatch", re.GetValue<int>("TelMatch", 0));
                task.AddParameter("@Tel", re.GetValue<string>("Tel", string.Empty));
                task.AddParameter("@AddressMatch", re.GetValue<int>("AddressMatch", 0));
                task.AddParameter("@Address", re.GetValue<string>("Address", string.Empty));
                task.AddParameter("@EmailMatch", re.GetValue<int>("EmailMatch", 0));
                task.AddParameter("@Email", re.GetValue<string>("Email", string.Empty));

                // Missing date bounds fall back to DateTime.MinValue and MaxValue, which format as
                // 0001-01-01 and 9999-12-31. Only the date part is sent, as a string, so any time
                // of day in the request is dropped.
                task.AddParameter("@CreateDateBegin", re.GetValue<DateTime>("CreateDateBegin", DateTime.MinValue).ToString("yyyy-MM-dd"));
                task.AddParameter("@CreateDateEnd", re.GetValue<DateTime>("CreateDateEnd", DateTime.MaxValue).ToString("yyyy-MM-dd"));
                task.AddParameter("@EndDateBegin", re.GetValue<DateTime>("EndDateBegin", DateTime.MinValue).ToString("yyyy-MM-dd"));
                task.AddParameter("@EndDateEnd", re.GetValue<DateTime>("EndDateEnd", DateTime.MaxValue).ToString("yyyy-MM-dd"));
                task.AddParameter("@Status", re.GetValue<int>("Status", 0));
                task.AddParameter("@IsOverdue", re.GetValue<int>("IsOverdue", 0));

                task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                task.AddParameter("@Remark", re.GetValue<string>("Remark", string.Empty));
                // The operator ID comes from the session rather than the request hash, so a
                // logged-in user must exist when the query runs.
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);

                // The result is marked successful before the procedure runs and carries the
                // procedure's table as Data.
                data.IsSuccess = true;
                data.Data = task.ExecuteProcedure("UP_VS_VipCardList");

                return data;
            });

            return source;
        }

        /// <summary>
        /// 删除会员卡
        /// </summary>
        [WebMethod]
        public IResultData DeleteVipCard(int vipCardID)
        {
            // The BLL is constructed for this card ID, and the same ID is passed again to the
            // delete call.
            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(vipCardID);
            return bll.DeleteVipCard(vipCardID);
        }

        /// <summary>
        /// 改会员卡状态
        /// </summary>
        [WebMethod]
        public IResultData UpdateVipCardStatus(int vipCardID, int status)
        {
            // Same pattern as DeleteVipCard: the status value is passed through as given, and the
            // BLL's result is returned directly.
            D9.BLL.Vip.VipCardBLL bll = new D9.BLL.Vip.VipCardBLL(vipCardID);
            return bll.UpdateVipCardStatus(vipCardID, status);
        }

        /// <summary>
        /// Stores the result of each permission check in Context under a fixed key, with one
        /// OperatorLimit.GetLimit call per key. InitializeContext calls this, so the values are set
        /// whenever the context is initialized.
        /// </summary>
        private void BindOtherLimit()
        {
            Context["AddLimit"] = OperatorLimit.GetLimit(2030310);
            Context["ModifyLimit"] = OperatorLimit.GetLimit(2030410);
            Context["DeleteLimit"] = OperatorLimit.GetLimit(2030510);
            Context["LossLimit"] = OperatorLimit.GetLimit(2030610);
            Context["StopLimit"] = OperatorLimit.GetLimit(2030710);

            Context["ImportLimit"] = OperatorLimit.GetLimit(2030810);
            Context["AdjustLimit"] = OperatorLimit.GetLimit(2030910);

            Context["ExchangeLimit"] = OperatorLimit.GetLimit(2010010);
            Context["CentLimit"] = OperatorLimit.GetLimit(2020410);
            Context["ConsumeLimit"] = OperatorLimit.GetLimit(2020310);
        }
    }
}
