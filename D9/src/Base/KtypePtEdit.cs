/*
 * Backs the warehouse position edit page. Initialize decides whether the form is editable, Save
 * adds a position through KtypePtBLL, and ExactKtype passes its parameters to BillParentBLL.
 * GetWhsPosition finds the warehouse of a named position and, when the session is the bound shop
 * database with a company bound, calls KtypePtUpLoad. That method builds the warehouse's full
 * position list with GetPositionInfo and sends it through the platform SDK. Only when the reply
 * code is 0 does it set the IsUpload flag of those positions through UpdatePositionSign.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

using D9.BLL.SysConfig;
using D9.BLL;
using D9.BLL.Bill;
using D9.BLL.BaseInfo;
using D9.Model.BaseInfo;
using D9.Common;
using D9.Interface.Model;
using Galbenia.Task;

namespace D9.Base
{
    [Galbenia.Web.Script.NeedLogin]
    public class KtypePtEdit : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The page can open without parameters. An empty hash keeps the key lookups below from
            // failing.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            // Editing is allowed except in Modify mode, where the limit parameter decides. For
            // example, action Modify with limit false disables the form.
            bool enab = pageParams.ContainsKey("action") ? (pageParams["action"].ToString() == "Modify"
                ? Convert.ToBoolean(pageParams["limit"]) : true) : true;
            Context["Enable"] = enab;
            Context["obj"] = pageParams;
            Context["LabelStyle"] = D9Settings.LabelStyle;
        }
        [Galbenia.Web.Ajax.WebMethod]
        public IResultData Save(IHashObject data)
        {
            KtypePtModel modelParent = new KtypePtModel();
            StringHelper.ConvertFields(data, modelParent);
            // The posted fields are copied onto a new KtypePtModel, and the result of the business
            // object's Add is returned unchanged.
            return new D9.BLL.BaseInfo.KtypeInfo.KtypePtBLL().Add(modelParent);
        }

        private BillParentBLL bll = new BillParentBLL();
        /// <summary>
        /// 单据编号验重
        /// </summary>
        /// <param name="pageParam">页面参数</param>
        /// <returns></returns>
        [NeedSyncProxy, Galbenia.Web.Ajax.WebMethod]
        public IHashObject ExactKtype(IHashObject pageParam)
        {
            return bll.ExactKtype(pageParam);
        }
        /// <summary>
        /// 库位编码去获取信息
        /// </summary>
        /// <param name="strPosName">库位名字</param>
        [Galbenia.Web.Ajax.WebMethod]
        public void GetWhsPosition(string strPosName, string cMode)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                IHashObject Parm = new HashObject();
                DataTable dtWhsPosition = new DataTable();

                string sql = @"SELECT * FROM BD_Whs_Position WHERE WhsPtName = @WhsPtName ";
                task.AddParameter("@WhsPtName", strPosName);
                // Each matching row overwrites WhsID, so when several positions share a name the
                // last row read wins.
                foreach (DataRow item in task.ExecuteSQL(sql).Rows)
                {
                    Parm["WhsID"] = item["WhsID"].ToString();
                }

                if (BLL.OSMgt.EShopZT.DBName == BLL.SessionManager.DBName && BLL.OSMgt.EShopZT.IsBindCompany())
                {
                    KtypePtUpLoad(Parm["WhsID"].ToString(), cMode);
                }
            }
        }
        /// <summary>
        /// 调用接口
        /// </summary>
        public void KtypePtUpLoad(string ktypeStr, string cMode)
        {
            //调用接口
            var lstPositionInfo = GetPositionInfo(ktypeStr);
            MyGJP.SDK.InterfaceHandle.PositionUp positionUp = new MyGJP.SDK.InterfaceHandle.PositionUp();
            var result = positionUp.CallAPI(lstPositionInfo);
            // A code of 0 in the reply counts as success. Any other code leaves IsUpload
            // unchanged.
            if (result.GetValue<int>("code") == 0)
            {
                UpdatePositionSign(ktypeStr, cMode);
            }

        }
        /// <summary>
        /// 获取需要上传的库位信息
        /// </summary>
        /// <returns></returns>
        public List<MyGJP.SDK.InterfaceEntity.PositionUpEntity> GetPositionInfo(string ktypeStr)
        {
            List<MyGJP.SDK.InterfaceEntity.PositionUpEntity> lstEntity = new List<MyGJP.SDK.InterfaceEntity.PositionUpEntity>();
            DataTable mydt = new DataTable();
            string strSql = "";
            strSql = @"SELECT WhsID ,WhsPtNO, WhsPtName FROM BD_Whs_Position WHERE WhsID = @WhsID";
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@WhsID", ktypeStr);
                mydt = task.ExecuteSQL(strSql);
            }
            // A warehouse with no positions yields an empty list.
            if (mydt.Rows.Count <= 0)
            {
                return lstEntity;
            }
            foreach (DataRow dr in mydt.Rows)
            {
                MyGJP.SDK.InterfaceEntity.PositionUpEntity entity = new MyGJP.SDK.InterfaceEntity.PositionUpEntity();
                // The position number becomes the platform's outer ID, and the warehouse ID links
                // the position to its warehouse.
                entity.OuterId = dr["WhsPtNO"].ToString();
                entity.Position = dr["WhsPtName"].ToString();
                entity.KtypeOuterid = dr["WhsID"].ToString();
                lstEntity.Add(entity);
            }
            return lstEntity;
        }
        /// <summary>
        /// 更新上传状态
        /// </summary>
        public void UpdatePositionSign(string ktypeStr, string cMode)
        {
            // Delete mode sets the flag to 0 and any other mode sets 1. Only this fixed digit is
            // formatted into the SQL, and the warehouse ID stays a parameter.
            string IsUpload = cMode == "Delete" ? "0" : "1";
            string strSql = string.Format(@"UPDATE BD_Whs_Position SET IsUpload = {0} WHERE WhsID = @WhsID", IsUpload);
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@WhsID", ktypeStr);
                // The flag is set for every position of the warehouse, matching the whole list
                // that GetPositionInfo sent.
                task.ExecuteNonQuerySQL(strSql);
            }
        }
    }
}
