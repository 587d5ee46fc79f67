/*
 * Builds the page for setting a role's data rights over three kinds of base data, and serves that
 * page's AJAX calls. The three kinds are warehouses (KT), trading partners (BT) and finance items
 * (F). Initialize reads the role's current level for each kind: 0 none, 1 partial, 2 all, as the
 * option lists state. It turns each level into panel flags and option lists in Context, narrows
 * those lists for a logged-in user whose ID is above 1, and then loads one tree and one grid per
 * kind. The web methods each pass one request straight to a new RoleBLL or tree-node manager, so
 * the page keeps no state between calls.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL;
using D9.BLL.BaseInfo;
using D9.BLL.SysSet;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using D9.Model.SysSet;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;

namespace D9.SysSet
{
    [NeedLogin]
    public class BIAuthoritySet : Page
    {
        private IBaseInfo<KtypeModel> ktype = BaseManager.CreateInstall<KtypeModel>(BaseInfoType.KtypeInfo);
        /// <summary>
        /// Role business object from the StructureMap container; Initialize uses it only to build
        /// the three right grids.
        /// </summary>
        private IRole<RoleModel> roleBLL = ObjectFactory.GetInstance<IRole<RoleModel>>();
        public override void Initialize()
        {
            base.Initialize();
            #region 上下文赋值
            Context["DefaultWidth"] = Context.GetClientWidth(1000);
            Context["DefaultHeight"] = Context.GetClientHeight(700);
            // roleId must hold integer text, because GetRightType receives it through
            // Convert.ToInt32 before any right is read.
            string RoleID = pageParams["roleId"].ToString();
            Context["RoleID"] = RoleID;
            Context["roleName"] = pageParams["roleName"];
            Context["typeMaxLevel"] = 5;
            DataRow dr = GetRightType(Convert.ToInt32(RoleID));
            // Each right column must hold integer text; an empty or non-numeric value makes
            // Convert.ToInt16 throw. The branches below read the values as 0, 1 or 2.
            int RightType_KT = Convert.ToInt16(dr["RightType_KT"].ToString());
            int RightType_BT = Convert.ToInt16(dr["RightType_BT"].ToString());
            int RightType_F = Convert.ToInt16(dr["RightType_F"].ToString());
            Context["RightType_KT"] = RightType_KT;
            Context["RightType_BT"] = RightType_BT;
            Context["RightType_F"] = RightType_F;
            // Only a partial level (1) shows the detail panel and label; levels 0 and 2 both show
            // the empty panel instead.
            if (RightType_KT == 1)
            {
                Context["VPanel_KT"] = true;
                Context["Label_KT"] = true;
                Context["NULLVPanel_KT"] = false;
            }
            else
            {
                Context["VPanel_KT"] = false;
                Context["Label_KT"] = false;
                Context["NULLVPanel_KT"] = true;
            }
            if (RightType_BT == 1)
            {
                Context["VPanel_BT"] = true;
                Context["Label_BT"] = true;
                Context["NULLVPanel_BT"] = false;
            }
            else
            {
                Context["VPanel_BT"] = false;
                Context["Label_BT"] = false;
                Context["NULLVPanel_BT"] = true;
            }
            if (RightType_F == 1)
            {
                Context["VPanel_F"] = true;
                Context["Label_F"] = true;
                Context["NULLVPanel_F"] = false;
            }
            else
            {
                Context["VPanel_F"] = false;
                Context["Label_F"] = false;
                Context["NULLVPanel_F"] = true;
            }
            // Save buttons start enabled and each list offers all three levels as comma-separated
            // value=label pairs; the block below may override both.
            Context["btnOk_KT"] = true;
            Context["btnOk_BT"] = true;
            Context["btnOk_F"] = true;
            Context["ListItems_KT"] = "2=全部仓库权限,1=部分仓库权限,0=无权限";
            Context["ListItems_BT"] = "2=全部往来单位权限,1=部分往来单位权限,0=无权限";
            Context["ListItems_F"] = "2=全部财务项目权限,1=部分财务项目权限,0=无权限";
            if (SessionManager.UserID > 1)  //非超级管理员
            {
                // The operator's own levels limit what can be offered to this role; each kind is
                // checked on its own.
                DataRow dr1 = GetOperatorRightType();
                int OperatorRightType_KT = Convert.ToInt16(dr1["RightType_KT"].ToString());
                int OperatorRightType_BT = Convert.ToInt16(dr1["RightType_BT"].ToString());
                int OperatorRightType_F = Convert.ToInt16(dr1["RightType_F"].ToString());
                // Both levels at 0: saving is switched off and only none is offered, and the panel
                // flags are set to the same empty state that the role's 0 already produced.
                if (OperatorRightType_KT == 0 && RightType_KT == 0)
                {
                    Context["btnOk_KT"] = false;
                    Context["ListItems_KT"] = "0=无权限";
                    Context["RightType_KT"] = OperatorRightType_KT;
                    Context["VPanel_KT"] = false;
                    Context["Label_KT"] = false;
                    Context["NULLVPanel_KT"] = true;
                }
                else if ((OperatorRightType_KT == 0 || OperatorRightType_KT == 1) && RightType_KT == 1 || OperatorRightType_KT == 1 && RightType_KT == 0)
                {
                    // Reached when the operator is at 0 or 1 and the role at 1, or when the
                    // operator is at 1 and the role at 0, because && binds tighter than ||. For
                    // example, operator 1 with role 0 gets only the partial and none options.
                    Context["ListItems_KT"] = "1=部分仓库权限,0=无权限";
                }
                else if (OperatorRightType_KT == 0 && RightType_KT == 2)
                {
                    // Operator at 0 with the role at 2 keeps all and none but drops partial. Any
                    // other pair, such as operator 2 with role 1, keeps the full list set earlier.
                    Context["ListItems_KT"] = "2=全部仓库权限,0=无权限";
                }
                // The BT and F blocks repeat the KT rules exactly, each on its own pair of
                // operator and role levels.
                if (OperatorRightType_BT == 0 && RightType_BT == 0)
                {
                    Context["btnOk_BT"] = false;
                    Context["ListItems_BT"] = "0=无权限";
                    Context["RightType_BT"] = OperatorRightType_BT;
                    Context["VPanel_BT"] = false;
                    Context["Label_BT"] = false;
                    Context["NULLVPanel_BT"] = true;
                }
                else if ((OperatorRightType_BT == 0 || OperatorRightType_BT == 1) && RightType_BT == 1 || OperatorRightType_BT == 1 && RightType_BT == 0)
                {
                    Context["ListItems_BT"] = "1=部分往来单位权限,0=无权限";
                }
                else if (OperatorRightType_BT == 0 && RightType_BT == 2)
                {
                    Context["ListItems_BT"] = "2=全部往来单位权限,0=无权限";
                }
                if (OperatorRightType_F == 0 && RightType_F == 0)
                {
                    Context["btnOk_F"] = false;
                    Context["ListItems_F"] = "0=无权限";
                    Context["RightType_F"] = OperatorRightType_F;
                    Context["VPanel_F"] = false;
                    Context["Label_F"] = false;
                    Context["NULLVPanel_F"] = true;
                }
                else if ((OperatorRightType_F == 0 || OperatorRightType_F == 1) && RightType_F == 1 || OperatorRightType_F == 1 && RightType_F == 0)
                {
                    Context["ListItems_F"] = "1=部分财务项目权限,0=无权限";
                }
                else if (OperatorRightType_F == 0 && RightType_F == 2)
                {
                    Context["ListItems_F"] = "2=全部财务项目权限,0=无权限";
                }
            }
            #endregion
            //仓库权限树
            IHashObject htreeKT = new HashObject();
            // Tree query for this role's KT data. first is false only when the role's KT level is
            // partial; the BT and F trees below always pass true.
            htreeKT.Add("baseType", "BI_KT");
            htreeKT.Add("RoleID", RoleID);
            if (RightType_KT == 1)
            {
                htreeKT.Add("first", false);
            }
            else
            {
                htreeKT.Add("first", true);
            }
            Context["dataTableTree_KT"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData(htreeKT).CustomData;
            IHashObject hgridKT = new HashObject();
            // Grid queries use type 1 for KT, 2 for BT and 3 for F, always with first set to true.
            hgridKT.Add("type", 1);
            hgridKT.Add("RoleID", RoleID);
            hgridKT.Add("first", true);
            Context["gridDataSource_KT"] = roleBLL.PageDataSource(hgridKT);
            //往来单位权限树
            IHashObject htreeBT = new HashObject();
            htreeBT.Add("baseType", "BI_BT");
            htreeBT.Add("RoleID", RoleID);
            htreeBT.Add("first", true);
            Context["dataTableTree_BT"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData(htreeBT).CustomData;
            IHashObject hgridBT = new HashObject();
            hgridBT.Add("type", 2);
            hgridBT.Add("RoleID", RoleID);
            hgridBT.Add("first", true);
            Context["gridDataSource_BT"] = roleBLL.PageDataSource(hgridBT);
            //财务项目权限树
            IHashObject htreeF = new HashObject();
            htreeF.Add("baseType", "BI_F");
            htreeF.Add("RoleID", RoleID);
            htreeF.Add("first", true);
            Context["dataTableTree_F"] = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData(htreeF).CustomData;
            IHashObject hgridF = new HashObject();
            hgridF.Add("type", 3);
            hgridF.Add("RoleID", RoleID);
            hgridF.Add("first", true);
            Context["gridDataSource_F"] = roleBLL.PageDataSource(hgridF);
            // At least one config row named IsExpandTreeNode must exist, or Initialize throws.
            // Only the first row is read, and its CfgValue must parse as an int; the result goes
            // to the client context.
            var arr = new AboutSoftBLL().getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsExpandTreeNode'");
            AddClientContext("IsExpandTreeNode", int.Parse(arr[0]["CfgValue"].ToString()), true);
        }

        /// <summary>
        /// Returns the role's row with RightType_KT, RightType_BT and RightType_F, all three of
        /// which Initialize reads.
        /// </summary>
        private DataRow GetRightType(int RoleID)
        {
            return new RoleBLL().GetRightType(RoleID);
        }
        /// <summary>
        /// Row with the same three columns for the logged-in operator; Initialize reads it only for
        /// users with an ID above 1.
        /// </summary>
        private DataRow GetOperatorRightType()
        {
            return new RoleBLL().GetOperatorRightType();
        }

        /// <summary>
        /// Answers tree requests by passing the client's query hash to the tree-node manager and
        /// turning the returned data into TreeView node script data.
        /// </summary>
        [WebMethod]
        public object GetTreeData_BI(IHashObject obj)
        {
            IResultData resultData = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryData(obj);
            return TreeView.GetNodeScriptData(resultData.CustomData);
        }

        [WebMethod]
        public int GetRightType_BI(int RoleID, int type)
        {
            return new RoleBLL().GetRightType_BI(RoleID, type);
        }

        /// <summary>
        /// Hands the whole save, with the right level, role and kind type, to RoleBLL and returns
        /// its success flag.
        /// </summary>
        [WebMethod]
        public bool SaveData_BI(RoleModel modelHC, RoleModel modelT, RoleModel model, int rightType, int RoleID, int type)
        {
            return new RoleBLL().SaveData_BI(modelHC, modelT, model, rightType, RoleID, type);
        }

        /// <summary>
        /// Loads the child nodes of BT type typeid, with first fixed to false and the role ID sent
        /// under the key RoldID. resultData.Data must be an IList&lt;CustomNode&gt;, or the cast
        /// throws.
        /// </summary>
        [WebMethod]
        public IList<CustomNode> GetChildData_BT(long typeid, long RoldID)
        {
            IHashObject obj = new HashObject();
            obj["typeid"] = typeid;
            obj["basetype"] = "BI_BT";
            obj["RoldID"] = RoldID;
            obj.Add("first", false);
            IResultData resultData = BaseManager.CreateInstall<TreeNodeManageModel>(BaseInfoType.TreeNodeManage).QueryTypeChildData(obj);
            return (IList<CustomNode>)resultData.Data;
        }

        [WebMethod]
        public bool SaveRight_BI(int rightType, int RoleID, int type)
        {
            return new RoleBLL().SaveRight_BI(rightType, RoleID, type);
        }
        /// <summary>
        /// The three IsNULL checks differ only in what they pass on to RoleBLL: a role ID, one
        /// model, or two models, each with the kind type.
        /// </summary>
        [WebMethod]
        public bool IsNULL_0_BI(int RoleID, int type)
        {
            return new RoleBLL().IsNULL_0_BI(RoleID, type);
        }
        [WebMethod]
        public bool IsNULL_1_BI(RoleModel model, int type)
        {
            return new RoleBLL().IsNULL_1_BI(model, type);
        }
        [WebMethod]
        public bool IsNULL_2_BI(RoleModel modelT, RoleModel model, int type)
        {
            return new RoleBLL().IsNULL_2_BI(modelT, model, type);
        }
        [WebMethod]
        public DataTable GetInitData_BI(int RoleID, int type)
        {
            return new RoleBLL().GetInitData_BI(RoleID, type);
        }
        [WebMethod]
        public DataTable GetHalfCheck_BI(int RoleID, int type)
        {
            return new RoleBLL().GetHalfCheck_BI(RoleID, type);
        }
        [WebMethod]
        public DataTable GetTreeData_ByID_BI(long typeid, int RoleID, int type)
        {
            return new RoleBLL().GetTreeData_ByID_BI(typeid, RoleID, type);
        }
        [WebMethod]
        public DataTable GetData_ByID_BI(long typeid, int RoleID, int type)
        {
            return new RoleBLL().GetData_ByID_BI(typeid, RoleID, type);
        }
    }
}
