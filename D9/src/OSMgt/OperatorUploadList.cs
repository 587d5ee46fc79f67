/*
 * Lists employees in two grids, not uploaded and uploaded, under a department tree, and uploads a
 * chosen set to the remote employee API. Both grids run UP_BD_QueryOperatorUploadList and differ
 * only in the IsUpload value and the Stt default. ETypeUpLoad converts the posted rows, calls the
 * API, and only on success sets the IsUpload flag in BD_Employee for the same IDs. The result
 * message uses the lower-case mode names handled by this class's own GetTip.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using D9.BLL.BaseInfo;
using D9.Model;
using D9.Model.BaseInfo;
using Galbenia.Web.Script;
using D9.Interface.Model;
using StructureMap;

namespace D9.OSMgt
{
    public class OperatorUploadList : OSMgtParent
    {
        public override void Initialize()
        {
            base.Initialize();
            // Binds the department tree through QueryData<int> with the argument 1.
            base.Context["treeDataSource"] = BaseManager.CreateInstall<DeptModel>(BaseInfoType.DeptTreeBLL).QueryData<int>(1).CustomData;
            base.Context["gridDataSource"] = this.LeftDataSource(D9.BLL.SessionManager.ConnectionString);
            base.Context["gridUpDataSource"] = this.RightDataSource(D9.BLL.SessionManager.ConnectionString);
        }

        private IPagerDataSource LeftDataSource(string conString)
        {
            // The source takes three delegates. Only the middle one runs the procedure and fills a
            // result.
            return new D9.BLL.GridSpPagerSource(this.pageParams, (re, task) =>
            {
                return true;
            }, (re, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@ParId", re.GetValue<int>("ParID", 1));
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@IsUpload", 0);
                // The left grid shows employees with IsUpload 0, and Stt defaults to 0 when the
                // request has none.
                task.AddParameter("@Stt", re.GetValue<int>("Stt", 0));
                DataTable data = task.ExecuteProcedure("UP_BD_QueryOperatorUploadList");
                result.Data = data;
                return result;
            }, (re, task) =>
            {
                return null;
            });
        }

        private IPagerDataSource RightDataSource(string conString)
        {
            return new D9.BLL.GridSpPagerSource(this.pageParams, (re, task) =>
            {
                return true;
            }, (re, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@ParId", re.GetValue<int>("ParID", 1));
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@IsUpload", 1);
                // The right grid shows employees with IsUpload 1. Stt comes from the request,
                // defaulting to 1, unlike the warehouse page, which fixes it.
                task.AddParameter("@Stt", re.GetValue<int>("Stt", 1));
                DataTable data = task.ExecuteProcedure("UP_BD_QueryOperatorUploadList");
                result.Data = data;
                return result;
            }, (re, task) =>
            {
                return null;
            });
        }

        /// <summary>
        /// 将职员信息转换成对应上传的对象
        /// </summary>
        private List<MyGJP.SDK.InterfaceEntity.EtypeUpEntity> ConvertEtypeEntity(object[] data)
        {
            List<MyGJP.SDK.InterfaceEntity.EtypeUpEntity> list = new List<MyGJP.SDK.InterfaceEntity.EtypeUpEntity>();
            foreach (HashObject ht in data)
            {
                MyGJP.SDK.InterfaceEntity.EtypeUpEntity eupentity = new MyGJP.SDK.InterfaceEntity.EtypeUpEntity();
                eupentity.typeid = ht["typeid"].ToString();
                eupentity.usercode = ht["usercode"].ToString();
                eupentity.fullname = ht["fullname"].ToString();
                // isdelete comes from each row and must be text that bool.Parse accepts, such as
                // "true" or "false". Otherwise the conversion throws before any API call.
                eupentity.isdelete = bool.Parse(ht["isdelete"].ToString());
                list.Add(eupentity);
            }
            return list;
        }

        [WebMethod]
        public IResultData ETypeUpLoad(IHashObject obj, string type)
        {
            IResultData re = new ResultData();
            // obj must carry "datastr" as an object array of HashObject rows, each with typeid,
            // usercode, fullname and isdelete.
            var datastr = (object[])obj["datastr"];

            MyGJP.SDK.InterfaceHandle.EtypeUp eup = new MyGJP.SDK.InterfaceHandle.EtypeUp();
            List<MyGJP.SDK.InterfaceEntity.EtypeUpEntity> entity = this.ConvertEtypeEntity(datastr);
            MyGJP.SDK.ApiResult res = eup.CallApi(entity);
            if (res.P_Code == MyGJP.SDK.ProcessCode.Success)
            {
                using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
                {
                    string typeidList = "";
                    // Builds a comma-terminated list, for example "5,9,", and the last comma is
                    // cut before ToIdList filters it. This needs at least one row.
                    for (int i = 0, listLength = obj.GetValue<object[]>("datastr").Length; i < listLength; i++)
                    {
                        HashObject ht = (HashObject)obj.GetValue<object[]>("datastr")[i];
                        typeidList = typeidList + ht.GetValue<string>("typeid") + ",";
                    }
                    // The flag follows the type argument, not each row's isdelete. "delete" writes
                    // 0, and any other type writes 1.
                    string sql = string.Format("UPDATE dbo.BD_Employee SET IsUpload={0} WHERE ElyID IN ({1})",type == "delete" ? 0 : 1, ToIdList(typeidList.Substring(0, typeidList.Length - 1)));
                    task.ExecuteNonQuerySQL(sql);
                }
                re.IsSuccess = true;
                re.CustomData = "职员信息" + this.GetTip(type) + "成功";
            }
            else
            {
                re.IsSuccess = false;
                re.CustomData = res.ResultData["msg"];
            }
            return re;
        }
        private string GetTip(string cMode)
        {
            string tip = "";
            // These mode names are lower case, unlike KtypeUpLoadList's. An unknown type leaves
            // the verb out of the message.
            if (cMode == "upload")
            {
                tip = "上传";
            }
            else if (cMode == "update")
            {
                tip = "更新";
            }
            else if (cMode == "delete")
            {
                tip = "取消上传";
            }
            return tip;
        }
    }
}
