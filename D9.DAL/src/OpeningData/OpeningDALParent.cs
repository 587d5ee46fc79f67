using System;
using D9.Interface.Model;
using Galbenia.Web.Script;

namespace D9.DAL.OpeningData
{
    /// <summary>
    /// 期初数据 DAL 基类: opening data may only change while the account has not started
    /// (D9ZtInfo.IsOpen, set by UP_SS_OpenAccount).
    /// </summary>
    public abstract class OpeningDALParent : DALParent
    {
        /// <summary>
        /// 是否开账; false while the account has no D9ZtInfo row yet.
        /// </summary>
        public bool IsOpenAccount()
        {
            IHashObject row = Db.SelectFirstRow("SELECT TOP 1 IsOpen FROM D9ZtInfo");
            return row != null && row["IsOpen"] != null && Convert.ToBoolean(row["IsOpen"]);
        }

        /// <summary>
        /// A refusal when the account has started, else null.
        /// </summary>
        protected IResultData RefuseWhenOpen()
        {
            if (!IsOpenAccount())
            {
                return null;
            }
            IResultData result = new ResultData();
            result.IsSuccess = false;
            result.CustomData = "系统已开账，不能修改期初数据";
            return result;
        }
    }
}
