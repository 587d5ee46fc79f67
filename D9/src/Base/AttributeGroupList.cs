/*
 * Lists attribute groups for a menu page and lets the client check and delete them. Initialize
 * loads the grid from attributeGroup with no filter and sets the two attribute captions, which
 * fall back to the defaults when unset.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.Common;
using D9.Model.BaseInfo;
using D9.BLL.SysSet;
using D9.Model;



namespace D9.Base
{
    [Galbenia.Web.Script.NeedLogin]
    public class AttributeGroupList : BasePageParent
    {
        #region 基类Page

        // 当组装HTML完毕后会调用本方法
        public override void Initialize()
        {
            base.Initialize();
            this.Context["GridDataSource"] = attributeGroup.PageDataSource<object>(null);
            this.Context["Ppt1Name"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName1, "属性一", null);
            this.Context["Ppt2Name"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName2, "属性二", null);

        }
        #endregion

        #region 自定义方法
        [Galbenia.Web.Ajax.WebMethod]
        public bool DeleteData(AttributeGroupModel model)
        {
            // Returns only the success flag. The result of Delete is cast to IResultData, so any
            // other result type would throw.
            return ((IResultData)attributeGroup.Delete(model)).IsSuccess;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public bool CheckDeleteData(AttributeGroupModel model)
        {
            // A separate check the client can call before DeleteData; it uses a new
            // AttributeGroupBLL rather than the attributeGroup field.
            return new AttributeGroupBLL().CheckDeleteData(model);
        }
        #endregion

        IBaseInfo<AttributeGroupModel> attributeGroup = D9.BLL.BaseInfo.BaseManager.CreateInstall<AttributeGroupModel>(BaseInfoType.AttributeGroupBLL);

        protected override int GetMenuId()
        {
            return 2509;
        }
    }
}
