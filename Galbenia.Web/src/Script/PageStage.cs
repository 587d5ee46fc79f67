/*
 * Four page request stages; FullRequest is the zero value, so an unset PageStage field holds it.
 */
namespace Galbenia.Web.Script {
    public enum PageStage { 
        FullRequest,                    // 完整的页面请求，返回完整的页面
        RunPagePart,                    // 运行页面的某个局部标记，返回部分页面
        UpdateControl,                  // 更新页面控件，先根据客户端发送的控件状态信息，更新页面控件的属性，然后返回控件的部分页面
        UpdateControlPart,              // 更新页面控件部分，先根据客户端发送的控件状态信息，更新页面控件的属性，并更新页面的某个局部标记，然后返回控件的部分页面       
    };
}
