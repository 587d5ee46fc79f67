/*
 * Login-protected attribute page that only publishes the configured captions of the two goods
 * attributes for the client, with 属性一 and 属性二 as defaults.
 */
using Galbenia.Web;
using Galbenia.Web.Script;

namespace D9.Base
{
    [NeedLogin]
    public class PtypeAttribute : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Ppt1Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.颜色名称, "属性一");
            Context["Ppt2Caption"] = BLL.SysSet.ConfigData.GeteValue<string>(Model.ConfigKey.尺码名称, "属性二");
        }
    }
}
