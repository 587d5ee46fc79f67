/*
 * Shows a pick list of master users: Initialize sets a 600 by 400 default size and hands the grid
 * a TCUserPagerSource built from the page parameters. The source fixes paging and dealer scope in
 * its constructor, and DoQuery returns each master user with the name of its parent.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.Model.D9Master;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Data;
using System;
using D9.Common;

namespace D9.Master
{
    /// <summary>
    /// 用户选择界面;
    /// </summary>
    [MasterNeedLoginAttribute]
    public class UserSelecter : BaseMasterPage<Galbenia.Web.Script.HashObject>
    {

        public override void Initialize()
        {
            base.Initialize();
            this.Context["DefaultHeight"] = 400;
            this.Context["DefaultWidth"] = 600;

            this.Context["gridData"] = new TCUserPagerSource(pageParams);
        }
    }

    /// <summary>
    /// 获取用户选择列表的DataSource
    /// </summary>
    [System.Serializable]
    public class TCUserPagerSource : DbPagerDataSource
    {
        private DataTable table = null;
        public TCUserPagerSource(IHashObject param)
            : base(LoadDataAccess.D9MasterConnectionString)
        {
            // PageNo and PageSize are forced to 1 and 15 whatever the caller sent. The search
            // strings default to empty only when absent, and DealerID always comes from the
            // session.
            param.CopyTo(this.queryParams);
            this.queryParams["PageNo"] = 1;
            this.queryParams["PageSize"] = 15;
            if (!this.queryParams.ContainsKey("SearchStr"))
            {
                this.queryParams["SearchStr"] = "";
            }
            if (!this.queryParams.ContainsKey("ExactSearchStr"))
            {
                this.queryParams["ExactSearchStr"] = "";
            }
            this.queryParams["DealerID"] = MasterSessionManager.GetDealerID;

        }

        public override void SetQueryParams(IHashObject queryParams)
        {

            base.SetQueryParams(queryParams);
        }
        protected override DataTable DoQuery(DbHelper dbHelper)
        {

            dbHelper.FieldNameToLower = false;
            // The column aliased ParID holds the user's own ID, not its parent's.
            string sql = @" SELECT a.UserName,a.UserCode,b.UserName AS paruser,a.ID as ParID FROM masteruser a LEFT JOIN masteruser  b ON a.parid=b.id ";
            // Dealer 0 sees every user; any other dealer sees only its own. @DealerID is supplied
            // from queryParams, which ExecuteSQL receives with the statement.
            if (MasterSessionManager.GetDealerID != 0)
            {
                sql += " WHERE a.DealerID=@DealerID";
            }
            table = dbHelper.ExecuteSQL(sql, this.queryParams);
            return table;
        }




    }
}
