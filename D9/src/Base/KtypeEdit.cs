/*
 * Backs a page for editing warehouse records: Initialize builds the view context from page
 * parameters, and Save stores a model filled from posted fields, then logs the operation as new or
 * modified. GetWhsData reads the warehouse rows with a given name. When the session database
 * matches EShopZT's and a company is bound, KtypeUpLoad turns the data into a single upload entity
 * and calls the upload API. It retries once on a duplicate full name, and on success
 * UpdateKtypeSign sets the row's IsUpload flag.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using D9.DAL.BaseInfo;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo.KtypeInfo;
using D9.Common;
using D9.BLL.BaseInfo;
using D9.Model;

using D9.BLL;

using StructureMap;
using Galbenia.Task;
using D9.BLL.OSMgt;

using System.Data;
using MyGJP.SDK;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK.InterfaceEntity;


namespace D9.Base
{
    [NeedLogin]
    public class KtypeEdit : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            if (pageParams == null)
                pageParams = new HashObject();

            // A missing action key gives an empty string, so neither the path lookup nor the limit
            // read happens.
            string limitinfo = (pageParams.ContainsKey("action") ? pageParams["action"].ToString() : "");
            bool ispath = (limitinfo == "Modify");
            // Only Modify reads limit, and the key must then hold a value Convert.ToBoolean
            // accepts. Every other action enables editing.
            bool limit = (limitinfo == "Modify" ? Convert.ToBoolean(pageParams["limit"]) : true);

            // The parent path is resolved only for Modify. Otherwise it is blanked so the view
            // shows nothing.
            pageParams["path"] = ispath ? GetPath() : "";

            Context["Enable"] = limit;

            Context["obj"] = pageParams;
            Context["LabelStyle"] = D9Settings.LabelStyle;
            Context["PathVisible"] = ispath;
        }

        [WebMethod]
        public IResultData Save(IHashObject data)
        {
            KtypeModel model = new KtypeModel();
            // Copies the posted hash's values into the matching model fields before Add validates
            // and stores them.
            StringHelper.ConvertFields<KtypeModel>(data, model);

            KtypeInfo info = new KtypeInfo();
            IResultData rtn = info.Add(model);

            if (rtn.IsSuccess)
            {
                BaseOperatedRecordModel rerocdMondel = new BaseOperatedRecordModel();
                // A WhsID of 0 marks a new record, so its ID is looked up with GetNewTypeID after
                // Add has succeeded. A nonzero ID is kept as posted.
                int baseInfoID = (model.WhsID == 0 ? info.GetNewTypeID("WhsID", "BD_Whs") : model.WhsID);

                rerocdMondel.IfParentClass = 0;
                rerocdMondel.BaseInfoID = baseInfoID;
                rerocdMondel.OperateType = (model.WhsID == 0 ? "New" : "Modify");
                rerocdMondel.BaseType = "K";
 
                info.WriteOperatedRecord(rerocdMondel);
            }
            return rtn;
        }

        private string GetPath()
        {
            // The cast needs a boxed int under WhsTypeID, or it throws InvalidCastException. A
            // value of 0 means no parent and yields an empty path.
            int rootId = (int)pageParams["WhsTypeID"];
            if (rootId != 0)
                return new KtypeInfo().GetPath(rootId);
            else
                return "";
        }

        #region 仓库档案进行上云操作
        [WebMethod]
        public void GetWhsData(string strWhsName, string cMode)
        {
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                DataTable dt = new DataTable();
                String sqlStr = "SELECT * FROM BD_Whs WHERE WhsName = @WhsName";
                task.AddParameter("@WhsName", strWhsName);
                DataTable whsTable = task.ExecuteSQL(sqlStr);

                IHashObject keyObj = new HashObject();
                // If several rows share the name, each overwrites the keys, so the last row wins.
                // No rows leaves keyObj empty.
                foreach (DataRow item in whsTable.Rows)
                {
                    keyObj["WhsID"] = item["WhsID"].ToString();
                    keyObj["WhsName"] = item["WhsName"].ToString();
                    keyObj["LinkMan"] = item["LinkMan"].ToString();
                    keyObj["Address"] = item["Address"].ToString();
                    keyObj["Tel"] = item["Tel"].ToString();
                    keyObj["PostCode"] = item["PostCode"].ToString();
                    keyObj["WhsAbbName"] = item["WhsAbbName"].ToString();
                    keyObj["WhsNO"] = item["WhsNO"].ToString();
                    keyObj["Remark"] = item["Remark"].ToString();
                    keyObj["Spell"] = item["Spell"].ToString();
                    keyObj["Stt"] = item["Stt"].ToString();
                }
                // The upload runs only for the EShopZT database with a bound company. Otherwise
                // the read has no effect.
                if ((EShopZT.DBName == SessionManager.DBName) && (EShopZT.IsBindCompany()))
                {
                    KtypeUpLoad(keyObj, cMode);
                }
            }
        }
        /// <summary>
        /// 仓库上云
        /// </summary>
        /// <param name="ktypePtInfo"></param>
        public void KtypeUpLoad(IHashObject ktypePtInfo, string cMode)
        {
            string ktypeIdStr = "";
            // ktypeIdStr receives the WhsID of the single entity, which is later used to mark that
            // row.
            List<KtypeUpNewEntity> entList = ConvertKtypeEntity(ktypePtInfo, out ktypeIdStr, cMode);
            KtypeUpNew caller = new KtypeUpNew();
            var cr = caller.CallApi(entList);
            if (cr.P_Code == ProcessCode.OK)
            { //更新对应仓库资料的同步状态字段
                UpdateKtypeSign(ktypeIdStr, cMode);
            }
            else
            {
                // Only an error message containing this duplicate-full-name text triggers a retry.
                // Any other failure leaves IsUpload unchanged.
                if (cr.ErrorMsg.Contains("仓库全名不能重复"))
                {
                    // Prefixes the warehouse number to make the name distinct: WhsNO "01" and
                    // WhsName "Main" are sent as "01Main". There is one retry only.
                    entList[0].fullname = entList[0].usercode + entList[0].fullname;
                    var retry = caller.CallApi(entList);
                    if (retry.P_Code == ProcessCode.OK)
                    {
                        UpdateKtypeSign(ktypeIdStr, cMode);
                    }
                }
            }
        }

        private List<KtypeUpNewEntity> ConvertKtypeEntity(IHashObject data,out string idList,string cmode)
        {
            idList = "";
            var ktypEntity=new List<KtypeUpNewEntity>();
            
            var ent = new KtypeUpNewEntity();
            ent.typeid = data["WhsID"].ToString();
            ent.usercode = data["WhsNO"].ToString();
            ent.fullname = data["WhsName"].ToString();
            ent.name = data["WhsAbbName"].ToString();
            ent.contactor = data["LinkMan"].ToString();
            ent.zip=data["PostCode"].ToString();//邮政编码
            ent.phone = data["Tel"].ToString();
            ent.address = data["Address"].ToString();
            ent.comment = data["Remark"].ToString();//备注
            ent.namepy = data["Spell"].ToString();//拼音名

            // Delete mode flags the entity as deleted. Any other mode sends it as live.
            ent.isdelete = (cmode == "Delete");//删除
            // isstop is true only when Stt's text is exactly "False". Every other value, including
            // an empty one, gives false.
            ent.isstop = data["Stt"].ToString() == "False" ? 1 == 1 : 1 == 0;//是否停用

            ktypEntity.Add(ent);
            idList = ent.typeid.ToString();
            return ktypEntity;
        }
        /// <summary>
        /// 执行仓库档案上传后，更新同步状态字段
        /// </summary>
        private void UpdateKtypeSign(string ktypeStr, string cMode)
        {
            // Delete resets the flag to 0 and any other mode sets it to 1. Only these two literals
            // are formatted into the SQL, while WhsID is passed as a parameter.
            var IsUpload = (cMode == "Delete") ? "0" : "1";
            string strSQl = string.Format("UPDATE BD_Whs SET IsUpload = {0} WHERE WhsID = (@WhsID)", IsUpload);
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                task.AddParameter("@WhsID", ktypeStr);
                task.ExecuteNonQuerySQL(strSQl);
            }
        }
        #endregion
    }
}
