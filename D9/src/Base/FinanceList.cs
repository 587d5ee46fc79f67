/*
 * Drives the finance item list. Initialize puts the item tree and a grid data source into Context,
 * and the grid loads rows through a stored procedure filtered by parent, stopped status and the
 * current operator. Each Ajax method gets the finance business object from BaseManager. The add,
 * edit and class checks go through its BeforeCheck with a labelled ActionType. Delete, start and
 * stop call the shared interface directly, after any local rejections.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.Interface.BLL;
using D9.BLL;
using D9.Model;
using D9.Common;
using StructureMap;

namespace D9.Base
{
    [NeedLogin]
    public class FinanceList : BasePageParent
    {
        public override void Initialize()
        {
            base.Initialize();

            IBaseInfo<BDFinanceModel> access = BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL);
            
            // QueryData is called with null, and only its CustomData is kept for the tree.
            Context["dataTableTree"] = access.QueryData<object>(null).CustomData;

            TypeDbPagerDataSource gridDataSource = new TypeDbPagerDataSource(SessionManager.ConnectionString, pageParams);
            // Runs on each grid query. Both parid and showStopped default to 0 when absent, and
            // the operator always comes from the session rather than from the request.
            gridDataSource.DoQuerying += (e) =>
            {
                DbHelper c = e.Dbhelper;
                c.FieldNameToLower = true;
                c.AddParameter("@ParId", e.QueryParams.GetValue<int>("parid", 0));
                c.AddParameter("@showStopped", e.QueryParams.GetValue<int>("showStopped", 0));
                c.AddParameter("@OperatorID", SessionManager.UserID);
                return c.ExecuteProcedure("UP_BD_QueryFinanceList");
            };
            Context["gridDataSource"] = gridDataSource;
            // Both values are set to 999, so the grid shows up to 999 rows on a single page.
            Context["DisplayRowCount"] = 999;
            Context["PagerPageSize"] = 999;
            Context["OperatorID"] = SessionManager.UserID;//可操作人ID
            
        }

        [WebMethod]
        public IResultData CheckAdd(BDFinanceModel model)
        {
            ActionType act = new ActionType();
            act.action = "add";
            act.actionName = "空白新增";
            return (BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL) as BDFinanceBLL).BeforeCheck(model, act);
        }
        [WebMethod]
        public IResultData CheckModify(BDFinanceModel model)
        {
            ActionType act = new ActionType();
            act.action = "edit";
            act.actionName = "修改";
            return (BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL) as BDFinanceBLL).BeforeCheck(model, act);
        }
        [WebMethod]
        public IResultData DeleteData(BDFinanceModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            result.IsSuccess = true;
            result.ExResult = new CustomAbortException("删除操作成功");
            // System rows are rejected before any delete. Otherwise the result from Delete
            // replaces the prepared success result entirely.
            if (model.SysRow)
            {
                result.IsSuccess = false;
                result.ExResult = new CustomAbortException("系统预置数据不允许删除");
                return result;
            }
            result = BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL).Delete(model);

            return result;
        }

        [WebMethod]
        public IResultData ClassCheckData(BDFinanceModel model)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();

            // Rejections are checked in order: a missing model, then an Stt of 0, then the level.
            // The first match returns.
            if (model == null)
            {
                result.IsSuccess = false;
                result.ExResult = new CustomAbortException("请选择具体的财务项目进行操作");
                return result;
            }
            if (model.Stt == 0)
            {
                result.IsSuccess = false;
                result.ExResult = new CustomAbortException("停用的项目不允许进行分类");
                return result;
            }
            ActionType act = new ActionType();
            act.action = "class";
            act.actionName = "分类";
            IBaseInfo<BDFinanceModel> access = BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL);
            // Lvl 5 still passes on to BeforeCheck. Lvl 6 or more is refused, with 5 formatted
            // into the message.
            if (model.Lvl > 5)
            {
                
                result.IsSuccess = false;
                result.ExResult = new CustomAbortException(string.Format("当前分类最多支持{0}层", 5));
                return result;
            }
            return (access as BDFinanceBLL).BeforeCheck(model, act);
        }
        [WebMethod]
        public IResultData Start(BDFinanceModel model)
        {
            // Start passes 1 and Stop passes 0 to IsOperability; 0 is the Stt value that
            // ClassCheckData refuses.
            return BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL).IsOperability<BDFinanceModel>(1, model);
        }
        [WebMethod]
        public IResultData Stop(BDFinanceModel model)
        {
            return BaseManager.CreateInstall<BDFinanceModel>(BaseInfoType.BDFinanceBLL).IsOperability<BDFinanceModel>(0, model);
        }
        protected override int GetMenuId()
        {
            return 2505;
        }
    }
}
