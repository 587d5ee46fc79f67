/*
 * Business logic for hierarchical type trees on TreeNodeManageDAL: it loads tree data for several
 * base types, builds child lists for one node, and adds, updates or deletes nodes. QueryData
 * chooses a DAL query by the filter's baseType, or by its string form for a non-HashObject filter.
 * It wraps the rows in a DbTreeDataSource placed in result.CustomData. QueryTypeChildData turns
 * one node's children into CustomNode lists in result.Data. Writes run in a transaction on DAL.Db
 * and are committed or rolled back from the outcome the DAL reports.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Galbenia.Web;
using Galbenia.Web.Script;
using D9.BLL;
using D9.DAL.BaseInfo.ProduceInfo;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using StructureMap;
using System.Data;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// 商品类型
    /// </summary>
    [Pluggable("TreeNodeManage")]
    [AutoCreateDAL]
    public class TreeNodeManage : BaseInfoParent<TreeNodeManageDAL, TreeNodeManageModel>
    {

        override public void Add(TreeNodeManageModel model, ref IResultData re)
        {
            DAL.Db.BeginTransaction();
            // SaveData reports through re rather than a return value, so re.IsSuccess decides
            // commit or rollback.
            DAL.SaveData(model, re);
            if (re.IsSuccess)
            {
                DAL.Db.CommitTransaction();
                re.IsSuccess = true;
            }
            else
            {
                DAL.Db.RollbackTransaction();
                re.IsSuccess = false;
            }
        }
        override public void Update(TreeNodeManageModel model, ref IResultData re)
        {
            DAL.Db.BeginTransaction();
            // Unlike Add, the outcome here comes from UpdateData's boolean return.
            if (DAL.UpdateData(model))
            {
                DAL.Db.CommitTransaction();
                re.IsSuccess = true;
            }
            else
            {
                DAL.Db.RollbackTransaction();
                re.IsSuccess = false;
            }
        }

        override public void Print(IHashObject model, ref IResultData result)
        {
            throw new NotImplementedException();
        }

        override public void QueryData<T>(T queryFilter, ref IResultData result)
        {
            DataTable dt = null;
            ITreeNode treeDataSource = null;
            // An exact type check: only a HashObject itself, not a subclass, takes this branch;
            // anything else is used by its ToString value. queryFilter must not be null, since
            // GetType is called on it.
            if (queryFilter.GetType() == new HashObject().GetType())
            {
                HashObject parm = (queryFilter as HashObject);
                string baseType = parm.GetValue<string>("baseType");
                if (baseType == "BI_KT")
                {
                    // When first is true, BI_KT, BI_BT and BI_F all load from GetData_BI_NUll.
                    // Otherwise each loads from parent 0 using RoleID and the current user.
                    if (parm.GetValue<bool>("first"))
                    {
                        dt = DAL.GetData_BI_NUll();
                    }
                    else
                    {
                        dt = DAL.GetData_BI_KT(0, parm.GetValue<int>("RoleID"),SessionManager.UserID);
                    }
                // The BI trees label nodes by typename and pass 1 as the last argument, while the
                // K and C trees use typenameandcode and 0.
                treeDataSource = new DbTreeDataSource(
                                dt,
                                "typename",
                                "typeid",
                                "parid",
                                1
                                );
                }
                else if (baseType == "BI_BT")
                {
                    if (parm.GetValue<bool>("first"))
                    {
                        dt = DAL.GetData_BI_NUll();
                    }
                    else
                    {
                        dt = DAL.GetData_BI_BT(0, parm.GetValue<int>("RoleID"),SessionManager.UserID);
                    }
                treeDataSource = new DbTreeDataSource(
                                dt,
                                "typename",
                                "typeid",
                                "parid",
                                1
                                );
                }
                else if (baseType == "BI_F")
                {
                    if (parm.GetValue<bool>("first"))
                    {
                        dt = DAL.GetData_BI_NUll();
                    }
                    else
                    {
                        dt = DAL.GetData_BI_F(0, parm.GetValue<int>("RoleID"), SessionManager.UserID);
                    }
                    treeDataSource = new DbTreeDataSource(
                                 dt,
                                 "typename",
                                 "typeid",
                                 "parid",
                                 1
                                 );
                }
                    else if (baseType == "K" || baseType == "C")
                    {
                        // IsLimit defaults to true when absent.
                        dt = DAL.GetData(baseType, SessionManager.GetLoginUser().UserId, parm.GetValue<bool>("IsLimit", true));

                        treeDataSource = new DbTreeDataSource(dt,
                                     "typenameandcode",
                                     "typeid",
                                     "parid",
                                     0); 
                    }
            }
            else
            {
                // A non-HashObject filter is treated as the base type string and always queries
                // with IsLimit true.
                string datas = queryFilter.ToString();
                dt = DAL.GetData(datas, SessionManager.GetLoginUser().UserId, true);
                treeDataSource = new DbTreeDataSource(dt,
                                     "typenameandcode",
                                     "typeid",
                                     "parid",
                                     0);
            }
            // IsSuccess is set to true on every path. If a HashObject's baseType matches no
            // branch, CustomData ends up null.
            result.IsSuccess = true;
            result.CustomData = treeDataSource;
        }

        /// <summary>
        /// 判断有无下级
        /// </summary>
        static public bool CheckSon(string typeID, string baseType)
        {
            // Static: it opens its own task on the session connection string and disposes it after
            // the check, so no instance or DAL.Db is needed.
            bool result;
            using (Galbenia.Task.Task db = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                result = new TreeNodeManageDAL(db).CheckSon(typeID, baseType);
            }
            return result;
        }

        override public void Delete(TreeNodeManageModel model, ref IResultData result)
        {
            DAL.Db.BeginTransaction();
            // DelNode reports through result, which then decides commit or rollback; IsSuccess is
            // not touched here.
            DAL.DelNode(model, result);
            if (result.IsSuccess)
            {
                DAL.Db.CommitTransaction();
            }
            else
            {
                DAL.Db.RollbackTransaction();
            }
        }

        /// <summary>
        /// 获取节点下级数据
        /// </summary>
        override public void QueryTypeChildData(IHashObject data, ref IResultData reslut)
        {
            // Keys are read in lowercase (basetype, typeid), with typeid defaulting to 0. Only
            // BI_BT uses the BI query and builder, with the role read from RoldID. Every other
            // type, including BI_KT and BI_F, goes through GetChildData with IsLimit defaulting to
            // true.
            string type = data.GetValue<string>("basetype", "");
            DataTable dt = null;
            if (type == "BI_BT")
            {
                dt = DAL.GetData_BI_BT(data.GetValue<long>("typeid", 0), data.GetValue<int>("RoldID", 0),SessionManager.UserID);
                reslut.Data = BuildChildrenData_BI(dt);
            }
            else
            {
                dt = DAL.GetChildData(data.GetValue<long>("typeid", 0), data.GetValue<string>("basetype", ""), SessionManager.UserID, data.GetValue<bool>("IsLimit", true));
                reslut.Data = BuildChildrenData(dt);
            }
        }

        /// <summary>
        /// 获取商品类型ID
        /// </summary>
        public int GetGoodsTypeID(string typecode)
        {
            // 0 is returned if the delegate does not assign an ID.
            int GoodsTypeID = 0;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                GoodsTypeID = DAL.GetGoodsTypeID(typecode);
            });
            return GoodsTypeID;
        }

        /// <summary>
        /// Maps each row, in row order, to a CustomNode labelled by typenameandcode; an empty table
        /// yields an empty list. Every listed column must exist, and a DBNull in a numeric column
        /// throws.
        /// </summary>
        public IList<CustomNode> BuildChildrenData(DataTable dt)
        {
            IList<CustomNode> result = new List<CustomNode>();
            foreach (DataRow item in dt.Rows)
            {
                CustomNode node = new CustomNode();
                node._text = item["typenameandcode"].ToString();
                CustomNodeData nodedata = new CustomNodeData();
                nodedata.typeid = Convert.ToInt64(item["typeid"]);
                nodedata.parid = Convert.ToInt64(item["parid"]);
                nodedata.typename = item["typename"].ToString();
                nodedata.typecode = item["typecode"].ToString();
                nodedata.path = item["path"].ToString();
                nodedata.haschild = Convert.ToBoolean(item["haschild"]);
                // lvl, sonnum and LimitTag are turned into strings before parsing, so numeric
                // columns and numeric strings both work, but an empty value throws
                // FormatException.
                nodedata.lvl = int.Parse(item["lvl"].ToString());
                nodedata.sonnum = Convert.ToInt32(item["sonnum"].ToString());
                nodedata.LimitTag = Convert.ToInt32(item["LimitTag"].ToString());
                node._data = nodedata;
                result.Add(node);
            }
            return result;
        }
        /// <summary>
        /// 资金账户类型
        /// </summary>
        public IList<CustomNode> BuildChildrenData_BI(DataTable dt)
        {
            IList<CustomNode> result = new List<CustomNode>();
            foreach (DataRow item in dt.Rows)
            {
                CustomNode node = new CustomNode();
                node._text = item["typename"].ToString();
                CustomNodeData nodedata = new CustomNodeData();
                nodedata.typeid = Convert.ToInt64(item["typeid"]);
                nodedata.typename = item["typename"].ToString();
                nodedata.parid = Convert.ToInt64(item["parid"]);
                nodedata.haschild = Convert.ToBoolean(item["haschild"]);
                nodedata.checkState = Convert.ToInt16(item["checkState"]);
                node._data = nodedata;
                result.Add(node);
            }
            return result;
        }

        ~TreeNodeManage()
        {
        }
    }

}
