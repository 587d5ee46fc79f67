/*
 * Builds the data for a page that shows the attribute pairs of one goods item. The goods ID,
 * number and name come from the page parameters. The two attribute captions come from system
 * config and fall back to the defaults shown. The pair rows come from a query on the goods'
 * attribute group, and everything is placed in the page Context for the template.
 */
using System;

using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.Common;

using D9.BLL.SysSet;

using System.Web.Script.Serialization;



namespace D9.Base
{
    [Galbenia.Web.Script.NeedLogin]
    public class AttributSelect : Galbenia.Web.Script.Page
    {
        #region 基类Page

        // 当组装HTML完毕后会调用本方法
        public override void Initialize()
        {
            base.Initialize();
            IniForm();
        }

        private void IniForm()
        {
            // GoodsID must be present and numeric, or Convert.ToInt32 throws before any Context
            // entry is set.
            int goodsID = Convert.ToInt32(pageParams["GoodsID"].ToString());
            string goodsNo = pageParams["GoodsNo"].ToString();
            string goodsName = pageParams["GoodsName"].ToString();

            this.Context["Ppt1Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName1, "属性一", null);
            this.Context["Ppt2Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName2, "属性二", null);

            IHashObject formData = new HashObject();
            formData.Add("GoodsID", goodsID);
            formData.Add("GoodsNo", goodsNo);
            formData.Add("GoodsName", goodsName); 
            formData.Add("Details", GetDetails(goodsID));
            this.Context["formData"] = formData;
        }
        public DataTable GetDetails(int GoodsID)
        {
            using (Task task = new Task(BLL.SessionManager.ConnectionString))
            {
                // The inner join makes a goods item with no matching attribute group return an
                // empty table. The left joins plus isnull turn a missing first or second attribute
                // into ID 0 and an empty name. Only pairings flagged UsePptGroup = 1 are returned.
                string sql =
                @"SELECT isnull(p1.Ppt1ID,0) as Ppt1ID,isnull(p1.Value,'') as [Ppt1Name],isnull(p2.Ppt2ID,0) as Ppt2ID,isnull(p2.Value,'') as [Ppt2Name] FROM dbo.BD_Goods o
                INNER JOIN dbo.BD_Goods_PptGroup gp ON gp.PptGroupID = o.PptGroupID 
                left JOIN dbo.BD_Goods_Ppt1 p1 ON p1.Ppt1ID = gp.Ppt1ID 
                left JOIN dbo.BD_Goods_Ppt2 p2 ON p2.Ppt2ID = gp.Ppt2ID 
                WHERE o.GoodsID=@GoodsID and gp.UsePptGroup = 1 ";

                task.AddParameter("@GoodsID", GoodsID);
                return task.ExecuteSQL(sql);
            }
        }
        #endregion
    }
}
