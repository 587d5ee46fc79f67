/*
 * A page with no data of its own: Initialize only runs the base setup, and unlike its neighbours
 * it carries no login attribute.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.BLL.BaseInfo;
using D9.Interface.Model;
using D9.Common;

using D9.BLL.Login;

namespace D9.Base
{
    public class AtypeEdit : Galbenia.Web.Script.Page
    {
        #region 基类Page

        // 当组装HTML完毕后会调用本方法
        public override void Initialize()
        {
            base.Initialize();

        }
        #endregion


    }
}
