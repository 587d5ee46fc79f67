/*
 * Base page for the online-store screens, holding what those pages share. Initialize pushes layout
 * and configuration values to the client context. The web methods answer tree expansion and menu
 * permission checks. Helpers fetch the bound shops from the remote API, choose a page size for
 * each shop type, clean ID lists before they go into SQL, and control the first empty load of a
 * query grid. The isFirst field belongs to each page instance and holds the state between
 * FirstDefaultTable calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using System.Collections;
using D9.Common;
using D9.Model;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.BaseInfo;
using D9.BLL.SysSet;
using MyGJP.SDK.InterfaceEntity;
using MyGJP.SDK.InterfaceHandle;
using MyGJP.SDK;

namespace D9.OSMgt
{
    [NeedLogin]
    public class OSMgtParent : Page<HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            DefaultSetttings(Context);
        }

        private void DefaultSetttings(ScriptContext context)
        {
            var settings = new System.Collections.Generic.Dictionary<string, object>();

            // 允许宽高 及 grid 宽高 
            settings.Add("DefaultWidth", base.Context.GetClientWidth(1000));
            settings.Add("DefaultHeight", base.Context.GetClientHeight(700));
            // Each grid gets half of the client width left after 310 is taken off. For example, a
            // width of 1000 gives (1000 − 310) / 2 = 345.
            settings.Add("GridWidth", (base.Context.GetClientWidth(1000) - 310) / 2);
            settings.Add("DisplayRowCount", 15);
            settings.Add("PagerPageSize", 15);
            settings.Add("LabelStyle", D9Settings.LabelStyle);
            settings.Add("Ppt1Caption", ConfigData.GeteValue<string>(ConfigKey.BDPropertyName1, "属性一"));
            settings.Add("Ppt2Caption", ConfigData.GeteValue<string>(ConfigKey.BDPropertyName2, "属性二"));
            settings.Add("PropertyM", ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0));
            settings.Add("HasWhsPt", ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 0));

            foreach (var setting in settings)
            {
                Context[setting.Key] = setting.Value; //把设置数据传送到客户端
            }

            ///基础信息模块 “ 展开 / 收缩 ” 客户端树节点
            var aboutSoftBll = new AboutSoftBLL();
            var cfgRows = aboutSoftBll.getOtherCfg(SessionManager.ConnectionString);
            // rowResult[0] assumes the config table holds an IsExpandTreeNode row whose value
            // parses as an integer.
            var rowResult = cfgRows.Select("CfgName='IsExpandTreeNode'");
            base.AddClientContext("IsExpandTreeNode", int.Parse(rowResult[0]["CfgValue"].ToString()));
        }

        /// <summary>
        /// Stays true until FirstDefaultTable is called with no gotoNext arguments.
        /// </summary>
        private bool isFirst = true;

        [WebMethod]
        public IList<D9.Model.BaseInfo.CustomNode> GetChildData(long typeid, string baseType)
        {
            IHashObject queryParam = new HashObject();
            queryParam["typeid"] = typeid;
            queryParam["basetype"] = baseType;
            // Unlike the warehouse tree in KtypeUpLoadList, which passes false, child nodes here
            // are filtered by the user's permissions.
            queryParam["IsLimit"] = true; //用户自定义机构的权限控制
            var result = BaseManager.CreateInstall<D9.Model.BaseInfo.TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryTypeChildData(queryParam);
            return (IList<D9.Model.BaseInfo.CustomNode>)result.Data;
        }

        [WebMethod]
        public bool GetBillLimit(int menuID)
        {
            if (SessionManager.GetLoginUser().UserId == 1) // 系统最高权限者
                return true;

            // Grants access if any limit key for the menu has "10" from its sixth character on.
            foreach (var key in OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, menuID).Keys.ToArray())
            {
                if (key.Substring(5) == "10")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both parameters are ignored, and every call returns the same shop items data.
        /// </summary>
        public IHashObject GetDropDownData(IHashObject param, string apiType)
        {
            return MyGJP.SDK.InterfaceHandle.OtherHandle.GetShopItemsData();
        }

        /// <summary>
        /// 获取用户绑定的网店或者其它平台列表
        /// </summary>
        public IHashObjectList GetShopInfo()
        {
            IHashObjectList list = new HashObjectList();
            ShopsGet cntShop = new ShopsGet();
            ShopsGetEntity param = new ShopsGetEntity();
            ApiResult shopResult = cntShop.CallApi(param);
            if (shopResult.P_Code != ProcessCode.Success)
            {
                throw new Exception(shopResult.ErrorMsg);
            }
            // The failure case has already thrown, so only a missing "eshops" key can lead to an
            // empty list here.
            if (shopResult.P_Code == ProcessCode.Success && shopResult.ResultData.ContainsKey("eshops"))
            {
                foreach (var item in shopResult.ResultData.GetValue<ArrayList>("eshops"))
                {
                    list.Add((HashObject)item);
                }
            }
            return list;
        }

        /// <summary>
        /// 获取筐子上传筐子时用于确定筐子的下拉列表
        /// </summary>
        public IHashObjectList GetEShopInfo()
        {
            IHashObjectList list = new HashObjectList();
            ShopsGet cntShop = new ShopsGet();
            // Calls the API with a null parameter, and unlike GetShopInfo it needs "eshops" to be
            // in the reply.
            ApiResult shopResult = cntShop.CallApi(null);
            if (shopResult.P_Code != ProcessCode.Success)
            {
                throw new Exception(shopResult.ErrorMsg);
            }
            foreach (var item in (IList)shopResult.ResultData["eshops"])
            {
                list.Add((IHashObject)item);
            }
            return list;
        }

        /// <summary>
        /// 根据网店类型获取pageSize
        /// </summary>
        public int GetPageSize(string shoptype)
        {
            // Shop type "8" is paged 50 at a time, and every other type 100 at a time.
            if (shoptype == "8")
            {
                return 50;
            }
            else
            {
                return 100;
            }
        }

        /// <summary>
        /// 只保留逗号分隔列表中的整数编号
        /// </summary>
        protected static string ToIdList(string ids)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(ids))
            {
                return ids;
            }
            // Trims each entry and keeps only those that parse as a long. For example, " 12, x,7"
            // becomes "12,7", so the result can go straight into an SQL IN clause.
            return string.Join(",", ids.Split(',').Select(s => s.Trim()).Where(s => { long id; return long.TryParse(s, out id); }).ToArray());
        }

        /// <summary>
        /// 首次取到的数据一定是 输入表是默认条件的默认值，在 客户端中执行的，这样才能实现 在 方法外层 进行数据判定
        /// 参数  gotoNext，如果传递了 “参数”，则执行自己的方法，一般默认的第一次不需要执行应该执行，如果执行了应该也在当前方法里要加个标记，
        /// 让自己执行的语句只执行一次
        /// </summary>
        protected bool FirstDefaultTable(ref IResultData re, IHashObject queryParams, params object[] gotoNext)
        {
            // The first call gives the caller an empty DataTable and returns true, so the caller
            // skips its real query. Passing any gotoNext argument keeps isFirst set, and the next
            // call is treated as first again.
            if (isFirst)
            {
                if (gotoNext.Length == 0)
                    isFirst = false;
                re.IsSuccess = true;
                re.Data = new DataTable();
                return true;
            }
            else if (!queryParams.ContainsKey("QueryF2"))
            {
                throw new Exception("请先“查询”之后，再进行相应的操作！");
            }

            return false;
        }
    }
}
