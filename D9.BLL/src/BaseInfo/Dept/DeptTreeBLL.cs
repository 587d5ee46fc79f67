/*
 * Builds department trees from TreeManageDAL and looks up a department's path. QueryData chooses
 * between two DAL queries by a numeric flag and puts the resulting tree in CustomData rather than
 * Data. PageDataSource and IsOperability only defer to the base class.
 */
using System;
using System.Data;
using StructureMap;
using D9.Interface;
using D9.DAL.BaseInfo;
using D9.DAL.BaseInfo.Dept;
using D9.DAL;
using D9.Interface.Model;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;


namespace D9.BLL.BaseInfo.Dept
{
    /// <summary>
    /// 部门管理BLL
    /// </summary>
    [PluggableAttribute("DeptTreeBLL")]
    [AutoCreateDAL]
    public class DeptTreeBLL : BaseInfoParent<TreeManageDAL, DeptModel>
    {
        public DeptTreeBLL()
        { }


        #region 业务操作

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="queryFilter"></param>
        /// <returns></returns>
        public override void QueryData<T>(T queryFilter, ref IResultData result)
        {
            DataTable data = null;
            // A filter that converts to 1 (1 or "1") selects GetAllData. Anything else, including
            // null, which converts to 0, selects GetData. Non-numeric strings throw.
            if (Convert.ToInt32(queryFilter) == 1)
            {
                data = DAL.GetAllData();
            }
            else
            {
                data = DAL.GetData();
            }
            // The tree is built from the deptName, deptID and parID columns of whichever table was
            // fetched.
            ITreeNode Child = new DbTreeDataSource(data, "deptName", "deptID", "parID",0);
            result.IsSuccess = true;
            result.CustomData = Child;
        }

        /// <summary>
        /// 分页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_params"></param>
        /// <returns></returns>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            return base.PageDataSource(_params);
        }
        /// <summary>
        /// 修改启用，审核状态
        /// </summary>
        /// <param name="isEnable"></param>
        /// <param name="result"></param>
        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData result)
        {
            base.IsOperability<T>(isEnable, OperaData, ref result);
        }
        #endregion

        public string GetPath(int DeptID)
        {
           string DeptPath = "";
           // Only GetPath uses a CreateDbHelper callback; QueryData calls the DAL directly.
           CreateDbHelper(db =>
           {
              DeptPath = DAL.GetPath(DeptID);
           });
            return DeptPath;
        }
       
    }
}
