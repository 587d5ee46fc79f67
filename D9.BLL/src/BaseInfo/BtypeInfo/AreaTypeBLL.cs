/*
 * Handles area-type data through AreaTypeDAL: add, delete, filtered and paged queries,
 * enable-state changes, a full tree, child listings and path lookup. Add, Delete, QueryData and
 * IsOperability call the DAL without CreateDbHelper. GetTree, GetChildData, GetPath and CheckState
 * each wrap their DAL call in it. GetChildData reshapes the DAL's rows through BuildChildrenData.
 */
using System;
using StructureMap;
using D9.Interface;
using D9.DAL;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;
using D9.Interface.Model;
using System.Web;
using D9.DAL.BaseInfo;
using System.Data;

namespace D9.BLL.BaseInfo.BtypeInfo
{
    [PluggableAttribute("AreaType"), AutoCreateDALAttribute]
    public class AreaTypeBLL : BaseInfoParent<AreaTypeDAL, AreaTypeModel>
    {
        public AreaTypeBLL()
        {

        }
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resultData"></param>
        public override void Add(AreaTypeModel model, ref IResultData resultData)
        {
            resultData = DAL.SaveData(model);
        }

        public override void QueryData<T>(T queryFilter, ref IResultData resultData)
        {
            // ht is null when the filter is not a HashObject, and the DAL then receives null.
            IHashObject ht = queryFilter as HashObject;
            resultData.Data = DAL.GetData(ht); ;
        }

        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData resultData)
        {
            // Convert.ToInt32 turns a null OperaData into 0 and a string such as "15" into 15;
            // non-numeric values throw.
            int dataid = Convert.ToInt32(OperaData);
            resultData.IsSuccess = DAL.ChangeState(isEnable, dataid);
            if (!resultData.IsSuccess)
            {
                resultData.CustomData = "操作失败，请重试";
            }
        }
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // Passes the filter together with this class's QueryData as a delegate. The double
            // cast throws InvalidCastException for a non-null _params that is not an IHashObject.
            return new TypeSpPagerSource((IHashObject)(object)_params, QueryData<IHashObject>);
        }

        public override void Delete(AreaTypeModel model, ref IResultData resultData)
        {
            resultData = DAL.Delete(model);
        }

        /// <summary>
        /// 属性区域类别树
        /// </summary>
        public ITreeNode GetTree()
        {
            DataTable dt = null;
            CreateDbHelper(db =>
            {
                dt = DAL.GetTree();
            });

            // The tree is built from the AreaName, AreaID and ParID columns of the fetched table.
            return new DbTreeDataSource(dt, "AreaName", "AreaID", "ParID",0);
        }
        /// <summary>
        /// 获到某个类别下的子节点数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IHashObjectList GetChildData(long id)
        {
            // Empty default, so an unassigned callback produces an empty child list.
            IHashObjectList dt = new HashObjectList();
            CreateDbHelper(db =>
            {
                dt = DAL.GetChildData(id);
            });

            return BuildChildrenData(dt);
        }
        /// <summary>
        /// 取路径
        /// </summary>
        /// <param name="AreaID"></param>
        /// <returns></returns>
        public string GetPath(int AreaID)
        {
            string AreaPath = "";
            CreateDbHelper(db =>
            {
                AreaPath = DAL.GetPath(AreaID);
            });
            return AreaPath;
        }
        /// <summary>
        /// Wraps each row as an entry with _text set to its AreaName and _data set to the row
        /// itself. For example, a row whose AreaName is "East" becomes _text "East" with _data
        /// pointing at that same row object. Entries keep the input order.
        /// </summary>
        public IHashObjectList BuildChildrenData(IHashObjectList list)
        {
            IHashObjectList re = new HashObjectList();
            foreach (IHashObject i in list)
            {
                IHashObject entity = new HashObject();
                entity["_text"] = i["AreaName"].ToString();
                entity["_data"] = i;

                re.Add(entity);
            }
            return re;
        }
        public int CheckState(int AreaID)
        {
            int state = 0;
            CreateDbHelper(db =>
            {
                state = DAL.CheckState(AreaID);
            });
            return state;
        }
    }
}
