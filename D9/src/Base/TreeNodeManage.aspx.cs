/*
 * Backs the category tree page for base types P, B and K. IniForm reads page parameters into
 * Context, picks a menu ID from the base type, builds the add, add-child, modify and delete
 * permission flags and loads the tree. Permission flags depend on Context["operateShow"], so
 * IniForm must set it before BindLimit runs; in any mode other than "Base" every flag is false.
 * The web methods check whether a category may take children, delete nodes and return the tree or
 * a node's children through the TreeNodeManage business object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Ajax;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo;
using D9.Common;
using D9.BLL;
using D9.BLL.Login;
using D9.Interface.Model;

namespace D9.Base
{
    /// <summary>
    /// 分类设置
    /// </summary>
    [NeedLogin]
    public class TreeNodeManage : Page
    {
        private const string LimitKeyName = "Limits";
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            IniForm();
        }

        /// <summary>
        /// 初始化窗体
        /// </summary>
        private void IniForm()
        {
            Context["operateType"] = pageParams.ContainsKey("operateType") ? pageParams["operateType"] : "Base";
            //弹出窗 类型 Base/Select
            Context["modeType"] = pageParams.ContainsKey("modeType") ? pageParams["modeType"] : "Base";
            // True only for operateType "Base", which is also the default when no operateType is
            // passed.
            Context["operateShow"] = Context["operateType"].ToString() == "Base";
            Context["baseType"] = pageParams["baseType"].ToString();
            //最多支持5级
            Context["typeMaxLevel"] = 5;

            #region --设置操作按钮

            int intMenuID = 0;
            // Any base type other than P, B or K leaves the menu ID at 0.
            switch (pageParams["baseType"].ToString())
            {
                case "P":
                    intMenuID = 2507;
                    break;
                case "B":
                    intMenuID = 2512;
                    break;
                case "K":
                    intMenuID = 2515;
                    break;
            }
            BindLimit(intMenuID);
            #endregion

            #region --设置树

            Context["dataTableTree"] = ((IResultData<object, object>)BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData<object>(pageParams["baseType"].ToString()))
                .CustomData;
            // Check boxes show only when ShowCheckBoxes is the string "1".
            Context["ShowCheckBoxes"] = pageParams.ContainsKey("ShowCheckBoxes") && pageParams["ShowCheckBoxes"].ToString() == "1";
            #endregion

            System.Data.DataRow[] drCfg = new D9.BLL.SysSet.AboutSoftBLL().getOtherCfg(D9.BLL.SessionManager.ConnectionString).Select("CfgName='IsExpandTreeNode'");
            // Takes the first config row named IsExpandTreeNode; with no such row the index
            // throws, and a non-integer CfgValue makes int.Parse throw.
            AddClientContext("IsExpandTreeNode", int.Parse(drCfg[0]["CfgValue"].ToString()), true);
        }

        /// <summary>
        /// Each limit is set in Context under its own name and also gathered into one HashObject
        /// stored under Limits.
        /// </summary>
        protected virtual void BindLimit(int menuID)
        {
            IHashObject hashObj = new HashObject();

            IList<IHashObject> iList = new List<IHashObject>();
            //获取权限
            GetBillLimits(ref iList, menuID);

            foreach (IHashObject billType in iList)
            {
                string name = billType.GetValue<string>("LimitName");

                Context[name] = billType.GetValue<bool>("Limit");
                hashObj[name] = Context[name];
            }

            Context[LimitKeyName] = hashObj;
        }

        private void GetBillLimits(ref IList<IHashObject> iList, int menuID)
        {
            // User ID 1 gets all four limits requested as true without consulting OperatorLimit;
            // GetLimitObj still clears them outside Base mode.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                iList.Add(GetLimitObj("AddClassLimit", true));
                iList.Add(GetLimitObj("AddChildLimit", true));
                iList.Add(GetLimitObj("ModifyClassLimit", true));
                iList.Add(GetLimitObj("DeleteClassLimit", true));
                return;
            }
            string[] array = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, menuID)
                .Keys.ToArray();
            #region
            // The order here fixes the indexes 0 to 3 that the switch below overwrites, so the two
            // must stay in step.
            iList.Add(GetLimitObj("AddClassLimit", false));
            iList.Add(GetLimitObj("AddChildLimit", false));
            iList.Add(GetLimitObj("ModifyClassLimit", false));
            iList.Add(GetLimitObj("DeleteClassLimit", false));
            
			#endregion
			
            foreach (string item in array)
            {
			    // Keys need at least five characters or Substring throws. Example: a key "AB2CD12"
			    // gives mid "2" and opType "12", so "2-12" grants ModifyClassLimit; other
			    // combinations are ignored.
			    string mid = item.Substring(2,1);
                string opType = item.Substring(5);
                switch (mid+"-"+opType)
                {
                    case "2-10":
                        iList[0] = GetLimitObj("AddClassLimit", true);
                        break;
                    case  "2-11":
                        iList[1] = GetLimitObj("AddChildLimit", true);
                        break;
                    case  "2-12":
                        iList[2] = GetLimitObj("ModifyClassLimit", true);
                        break;
                    case  "2-13":
                        iList[3] = GetLimitObj("DeleteClassLimit", true);
                        break;
                }
            }
        }

        public IHashObject GetLimitObj(string limitName, bool limit)
        {
            HashObject hashObj = new HashObject();
            hashObj["LimitName"] = limitName;
            // A granted limit still ends false unless operateShow is true.
            hashObj["Limit"] = limit && (bool)Context["operateShow"];

            return hashObj;
        }

        /// <summary>
        /// 选择类型
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckSon(string typeID, string baseType)
        {
            // Finding existing base info under the type raises an exception carrying the message,
            // so the client sees an error; the method itself only ever returns false.
            if (D9.BLL.BaseInfo.TreeNodeManage.CheckSon(typeID, baseType))
            {
                throw new Exception(GetMessage(baseType));
            }
            return false;
        }

        private string GetMessage(string baseType)
        {
            var typename = "";
            // Anything other than B or K, including P, is reported as goods.
            switch (baseType)
            {
                case "B":
                    typename = "往来单位";
                    break;
                case "K":
                    typename = "仓库";
                    break;
                default:
                    typename = "商品";
                    break;
            }
            // The message says base records of that kind already exist under the category, so no
            // subcategory can be added.
            return "该分类下已经存在" + typename + "基本信息，不能添加子类";
        }
        /// <summary>
        /// 节点删除
        /// </summary>
        /// <param name="obj"></param>
        [WebMethod]
        public IResultData DelNode(IHashObject obj)
        {
            var entity = new TreeNodeManageModel();
            entity.BaseType = obj.GetValue<string>("baseType", string.Empty);
            // Level and parent ID default to 1 and the text fields to empty when absent; typeid
            // has no default.
            entity.Leveal = obj.GetValue<int>("leveal", 1);
            entity.Parid = obj.GetValue<int>("parid", 1);
            entity.TypeCode = obj.GetValue<string>("typecode", string.Empty);
            entity.TypeName = obj.GetValue<string>("typename", string.Empty);
            entity.Typeid = obj.GetValue<int>("typeid");


            return BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage)
                .Delete(entity);
        }
        /// <summary>
        /// 获取树的数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetTreeData(string baseType)
        {
            // CustomData from QueryData must be an ITreeNode for the cast to succeed; the tree is
            // then turned into script data for the client.
            return TreeView.GetNodeScriptData((ITreeNode)((IResultData<object, object>)BaseManager
                .CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage)
                .QueryData<object>(baseType)).CustomData);
        }
        /// <summary>
        /// 获取子类
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public IList<CustomNode> GetChildData(long typeid, string baseType)
        {
            IHashObject context = new HashObject();
            context["typeid"] = typeid;
            context["basetype"] = baseType;

            return (IList<CustomNode>)((IResultData<object, object>)BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage)
                .QueryTypeChildData(context)).Data;
        }
    }
}
