/*
 * Builds a selection page for attribute groups and places everything in Context for the template.
 * This covers the two attribute captions from config with defaults, the operator's limit for the
 * group setting key and the full group list.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.Common;

using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Model;
using D9.Model.BaseInfo;

namespace D9.Base
{
    [Galbenia.Web.Script.NeedLogin]
    public class AttributeGroupSelect : Galbenia.Web.Script.Page
    {
        #region 基类Page

        // 当组装HTML完毕后会调用本方法
        public override void Initialize()
        {
            base.Initialize();
            this.Context["Ppt1Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName1, "属性一", null);
            this.Context["Ppt2Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.BypptName2, "属性二", null);
            this.Context["GroupSetLimit"] = OperatorLimit.GetLimit(1130110);
            // Passing null loads the grid without a filter.
            this.Context["GridDataSource"] = attributeGroup.PageDataSource<object>(null);
        }
        #endregion

        IBaseInfo<AttributeGroupModel> attributeGroup = D9.BLL.BaseInfo.BaseManager.CreateInstall<AttributeGroupModel>(BaseInfoType.AttributeGroupBLL);


    }
}
