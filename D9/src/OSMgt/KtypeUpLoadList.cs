/*
 * Moves warehouse records and the storage positions under them to a remote platform, and records
 * which ones have been sent. The page binds a warehouse tree and two grids, one of warehouses not
 * yet uploaded and one of warehouses already uploaded, both filled by the same procedure.
 * KtyoeUpLoad drives the work. It converts the rows, calls the warehouse API, flags the warehouses
 * in BD_Whs, and then either clears the position flags on delete or uploads the positions and
 * flags them. Every ID list passes through ToIdList before it goes into SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using D9.Model;
using D9.Model.BaseInfo;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.BLL.BaseInfo;
using D9.BLL;

namespace D9.OSMgt
{
    public class KtypeUpLoadList : OSMgtParent
    {
     
        public override void Initialize()
        {
            base.Initialize();
            IniForm();
        }

        private void IniForm()
        {
            IHashObject param = new HashObject();
            // Asks for the tree of base type "K" with IsLimit false, so the tree is not limited by
            // the operator's permissions.
            param["baseType"] = "K";
            param["IsLimit"] = false;
            base.Context["dataTableTree"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<IHashObject>(param).CustomData;

            base.Context["gridDataSource"] = this.DataSource(SessionManager.ConnectionString);
            base.Context["gridUpDataSource"] = this.GridUpDataSource(SessionManager.ConnectionString);
        }


        public IPagerDataSource DataSource(string conString)
        {
            return new TypeSpPagerSourceData(this.pageParams, (re, task) =>
            {
                task.AddParameter("@ParId", re.GetValue<int>("ParID", 1));
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                // The left grid lists warehouses with IsUpload 0 and takes Stt from the request,
                // defaulting to 0.
                task.AddParameter("@IsUpload", 0);
                task.AddParameter("@Stt", re.GetValue<int>("Stt", 0));
                return task.ExecuteProcedure("UP_BD_QueryKtypeUpLoadList");
            });
        }

        public IPagerDataSource GridUpDataSource(string conString)
        {
            return new TypeSpPagerSourceData(this.pageParams, (re, task) =>
            {
                task.AddParameter("@ParId", re.GetValue<int>("ParID", 1));
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                // The right grid lists uploaded warehouses and always sends Stt 1, whatever the
                // client asks for.
                task.AddParameter("@IsUpload", 1);
                task.AddParameter("@Stt", 1);
                return task.ExecuteProcedure("UP_BD_QueryKtypeUpLoadList");
            });
        }

        [WebMethod]
        public IResultData KtyoeUpLoad(object[] ktypeInfo, string cMode)
        {
            IResultData re = new ResultData();
            string idList = ""; // 临时用来更新是否上传状态
            // idList comes back as comma-terminated IDs, for example "3,7,". It is used only to
            // update the local flags and to look up positions.
            List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> data = ConvertKtypeEntity(ktypeInfo,out idList,cMode);
            MyGJP.SDK.InterfaceHandle.KtypeUpNew api = new MyGJP.SDK.InterfaceHandle.KtypeUpNew();
            var ktypeResult = api.CallApi(data);
            if (ktypeResult.P_Code == MyGJP.SDK.ProcessCode.Success)
            {
                // Removes the one trailing comma. This needs at least one warehouse in ktypeInfo.
                idList = idList.Substring(0, idList.Length - 1);
                // The warehouse flags are written before the position step. If the position upload
                // fails later, the warehouses stay marked.
                this.UpdateKtypeSign(idList, cMode);
                // A delete also clears the position flags but sends no positions to the API.
                if (cMode == "Delete") // 封掉网店仓库的时候直接返回
                {
                    this.UpdatePositionSign(idList, cMode);
                    re.IsSuccess = true;
                    re.CustomData = "仓库货位信息" + this.GetTip(cMode) + "成功";
                    return re;
                }
                List<MyGJP.SDK.InterfaceEntity.PositionUpEntity> olist = this.GetPositionInfo(idList);

                MyGJP.SDK.InterfaceHandle.PositionUp positionUp = new MyGJP.SDK.InterfaceHandle.PositionUp();
                IHashObject positionResult =  positionUp.CallAPI(olist);
                // Success is judged by a "code" of 0 in the reply, unlike the warehouse call,
                // which uses P_Code.
                if (positionResult.GetValue<int>("code") == 0)
                {
                    this.UpdatePositionSign(idList, cMode);
                    re.IsSuccess = true;
                    re.CustomData = "仓库货位信息" + this.GetTip(cMode) + "成功";
                }
                else
                {
                    re.IsSuccess = false;
                    re.CustomData = positionResult.GetValue<string>("msg");
                }
            }
            else
            {
                re.IsSuccess = false;
                re.CustomData = ktypeResult.ResultData["msg"];
            }
            return re;
        }

        /// <summary>
        /// 将仓库信息转换成对应上传的对象
        /// </summary>
        private List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> ConvertKtypeEntity(object[] data,out string idList,string cmode)
        {
            idList = "";
            List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity> list = new List<MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity>();
            // Each element must be a HashObject, or the cast in the foreach throws. The isdelete
            // value comes from cmode and is the same for every row.
            foreach (HashObject ht in data)
            {
                MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity kupentity = new MyGJP.SDK.InterfaceEntity.KtypeUpNewEntity();
                kupentity.typeid = ht["typeid"].ToString();
                kupentity.fullname = ht["fullname"].ToString();
                kupentity.isdelete = cmode == "Delete" ? true : false;
                list.Add(kupentity);
                idList = idList + kupentity.typeid.ToString() + ",";
            }
            return list;
        }

        /// <summary>
        /// Turns the mode into the verb used in the result message. Any mode other than Add, Update
        /// or Delete gives an empty string.
        /// </summary>
        private string GetTip(string cMode)
        {
            string tip = "";
            if (cMode == "Add")
            {
                tip = "上传";
            }
            else if (cMode == "Update")
            {
                tip = "更新";
            }
            else if (cMode == "Delete")
            {
                tip = "取消上传";
            }
            return tip;
        }

        /// <summary>
        /// 根据仓库编号获取仓库下的货位信息
        /// </summary>
        private List<MyGJP.SDK.InterfaceEntity.PositionUpEntity> GetPositionInfo(string ktypeStr)
        {
            List<MyGJP.SDK.InterfaceEntity.PositionUpEntity> list = new List<MyGJP.SDK.InterfaceEntity.PositionUpEntity>();
            DataTable dt = new DataTable();
            // Returns the positions of all listed warehouses in one query. Each position's WhsID
            // becomes its KtypeOuterid, so the API can link it to the warehouse uploaded just
            // before.
            string sql = string.Format("SELECT WhsID ,WhsPtNO, WhsPtName FROM BD_Whs_Position WHERE WhsID IN ({0})", ToIdList(ktypeStr));
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                dt = task.ExecuteSQL(sql);
            }
            // With no positions the empty list is still sent to the position API.
            if (dt.Rows.Count <= 0)
            {
                return list;
            }
            foreach (DataRow dr in dt.Rows)
            {
                MyGJP.SDK.InterfaceEntity.PositionUpEntity pEntity = new MyGJP.SDK.InterfaceEntity.PositionUpEntity();
                pEntity.OuterId = dr["WhsPtNO"].ToString();
                pEntity.Position = dr["WhsPtName"].ToString();
                pEntity.KtypeOuterid = dr["WhsID"].ToString();
                list.Add(pEntity);
            }
            return list;
        }


        /// <summary>
        /// 对成功上传的仓库信息进行标记
        /// </summary>
        private void UpdateKtypeSign(string ktypeStr, string cMode)
        {
            // Add and Update both set the flag to 1, and only Delete sets it to 0.
            string uType = cMode == "Delete" ? "0" : "1"; // 取消上传不为1
            string sql = string.Format("UPDATE BD_Whs SET IsUpload = {0} WHERE WhsID IN ({1})", uType, ToIdList(ktypeStr));
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.ExecuteNonQuerySQL(sql);
            }
        }

        /// <summary>
        /// 对成功上传的货位信息进行标记
        /// </summary>
        private void UpdatePositionSign(string ktypeStr, string cMode)
        {
            string uType = cMode == "Delete" ? "0" : "1"; // 取消上传不为1
            string sql = string.Format("UPDATE BD_Whs_Position SET IsUpload = {0} WHERE WhsID IN ({1})", uType, ToIdList(ktypeStr));
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.ExecuteNonQuerySQL(sql);
            }
        }
    }
}
