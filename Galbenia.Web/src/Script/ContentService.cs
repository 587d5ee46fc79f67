/*
 * Serves web methods that update one list view or custom view on a page without rendering the
 * whole page again. Each method hands RunTag an interceptor. RunTag finds the tag's TagInfo by
 * client id, running the page script once if the tag is not yet known. It then runs the controller
 * of any parent script, then the controller of the tag's own script, and then the tag script with
 * the interceptor. The interceptor's DoTag performs the row operation and writes the HTML that
 * becomes the returned string. A missing tag and a controller failure that reports a message are
 * thrown as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galbenia.Web.Ajax;
using System.Web;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script.Content;
using Galbenia.Web.Script.Internal;
using System.Web.SessionState;
using Galbenia.Web.ORM;
using Galbenia.Web.Validation;
using System.Web.Security;

namespace Galbenia.Web.Script {
    public class ContentService : WebService
    {
        [WebMethod]
        public string ListViewAddRow(string clientId, string scriptPath, IDictionary<string, object> requestParams, HashObject rowData, bool fullUpdate)
        {
            // A partial update returns just the new row, or an empty string when the list has a
            // pager; a full update returns the re-rendered body.
            return RunTag(clientId, scriptPath, requestParams, PageStage.UpdateControlPart, new ListViewAddRowInterceptor(rowData, fullUpdate));
        }

        [WebMethod]
        public string ListViewModifyRow(string clientId, string scriptPath, IDictionary<string, object> requestParams, HashObject rowData, bool fullUpdate)
        {
            return RunTag(clientId, scriptPath, requestParams, PageStage.UpdateControlPart, new ListViewModifyRowInterceptor(rowData, fullUpdate));
        }

        [WebMethod]
        public string ListViewExecuteRowCommand(string clientId, string scriptPath, IDictionary<string, object> requestParams, string keyValue, string command, HashObject rowData, bool fullUpdate)
        {
            // keyValue arrives as a string and reaches the list view unchanged, typed as object.
            return RunTag(clientId, scriptPath, requestParams, PageStage.UpdateControlPart, new ListViewExecuteRowCommandInterceptor(keyValue, command, rowData, fullUpdate));
        }

        [WebMethod]
        public string ListViewDeleteRow(string clientId, string scriptPath, IDictionary<string, object> requestParams, string keyValue, bool fullUpdate, HashObject otherParams)
        {
            // With fullUpdate false the interceptor writes nothing, so the returned string is
            // empty.
            return RunTag(clientId, scriptPath, requestParams, PageStage.UpdateControlPart, new ListViewDeleteRowInterceptor(keyValue, fullUpdate, otherParams));
        }

        [WebMethod]
        public object[] ListViewUpdatePage(string clientId, string scriptPath, IDictionary<string, object> requestParams, HashObject queryParams, int pageIndex)
        {
            // Slot 0 holds the body HTML, slot 1 the pager HTML and slot 2 the pager summary.
            var objs = new object[3];
            var interceptor = new ListViewUpdatePageInterceptor(queryParams, pageIndex);
            objs[0] = RunTag(clientId, scriptPath, requestParams, PageStage.UpdateControlPart, interceptor);
            // The interceptor fills these during RunTag, so they can only be read after it
            // returns.
            objs[1] = interceptor.NewPagerHtml;
            objs[2] = interceptor.PagerDataSummary;
            return objs;
        }

        [WebMethod]
        public string CustomViewUpdateBody(string clientId, string scriptPath, IDictionary<string, object> requestParams)
        {
            // Unlike the list view methods, this uses the UpdateControl stage, and the interceptor
            // renders the whole view body.
            return RunTag(clientId, scriptPath, requestParams, PageStage.UpdateControl, new CustomViewUpdateBodyInterceptor());
        }

        private static void InvokeController(ScriptContext scriptContext)
        {
            string callbackResult, exceptionMsg;
            // A false result with callbackResult set is reported as a session timeout, and one
            // with only exceptionMsg set is rethrown as a plain Exception. If both are null the
            // method returns and processing continues.
            if (!ScriptHandler.InvokeController(scriptContext, out callbackResult, out exceptionMsg)) {
                if (callbackResult != null) {
                    throw new InvalidOperationException("会话超时，请重新登录。");
                } else if (exceptionMsg != null) {
                    throw new Exception(exceptionMsg);
                }
            }
        }

        /// <summary>
        /// Looks the tag up first. Only on a miss does it run the whole page script once so the
        /// lookup can succeed, and it throws if the tag is still unknown afterwards.
        /// </summary>
        private TagInfo GetTagInfo(string clientId, string scriptPath, IDictionary<string, object> requestParams)
        {
            //首先判断是不是tagScript
            var tagInfo = TagScript.FindTagInfo(clientId);
            if (tagInfo == null) {//没有，重新运行一次script
                RerunScript(scriptPath, requestParams);

                tagInfo = TagScript.FindTagInfo(clientId);

                //运行完还找不到，报错
                CheckTagInfo(tagInfo, clientId);
            }

            return tagInfo;
        }

        private static TagInfo CheckTagInfo(TagInfo tagInfo, string clientId)
        {
            if (tagInfo == null) {
                throw new InvalidOperationException("找不到标签 " + clientId);
            }

            return tagInfo;
        }

        /// <summary>
        /// Unlike the private overload, this never reruns a script, so it throws for any tag not
        /// already registered.
        /// </summary>
        internal static TagInfo GetTagInfo(string clientId)
        {
            var tagInfo = TagScript.FindTagInfo(clientId);
            return CheckTagInfo(tagInfo, clientId);
        }

        //重新运行指定脚本
        private void RerunScript(string scriptPath, IDictionary<string, object> requestParams)
        {
            //新建脚本上下文
            var scriptContext = new ScriptContext();
            // The context gets the call's request parameters and the UpdateControlPart stage. The
            // controller runs before the script. The writer discards the rendered output, since
            // only the effect of making the tag findable is needed.
            scriptContext.HttpContext = HttpContext;
            scriptContext.RequestParams = requestParams;
            scriptContext.PageInfo.Init(scriptPath);
            scriptContext.InitPageStage(PageStage.UpdateControlPart);

            InvokeController(scriptContext);

            //运行完这个，可以使找到的ts
            ScriptHandler.RunScript(scriptContext, new HtmlTextWriter(null, false));
        }

        /// <summary>
        /// Builds up to two contexts. The parent context exists only when the tag sits inside
        /// another script and is run just through its controller at the RunPagePart stage. The
        /// tag's own context becomes its child and may take RunParams from a named value in the
        /// parent.
        /// </summary>
        private string RunTag(string clientId, string scriptPath, IDictionary<string, object> requestParams, PageStage pageState, IScriptInterceptor interceptor)
        {
            //先得到tagInfo
            TagInfo info = GetTagInfo(clientId, scriptPath, requestParams);

            ScriptContext scriptContext0 = null;
            //如果这个tag是嵌套在另一个i:RunPageScript里面的
            if (info.ParentScriptPath != null) {
                //跑一下父script
                scriptContext0 = new ScriptContext();
                scriptContext0.HttpContext = HttpContext;
                scriptContext0.RequestParams = requestParams;
                scriptContext0.PageInfo.Init(info.ParentScriptPath);
                scriptContext0.InitPageStage(PageStage.RunPagePart);
                InvokeController(scriptContext0);
            }

            ScriptContext scriptContext = new ScriptContext();
            scriptContext.HttpContext = HttpContext;
            scriptContext.RequestParams = requestParams;
            //初始化script页面参数
            scriptContext.PageInfo.Init(info.ScriptPath);
            //初始化页面状态
            scriptContext.InitPageStage(pageState, GetControlId(clientId));

            //设置参数的上下文
            if (scriptContext0 != null) {
                scriptContext.Parent = scriptContext0;
                if (info.ParentRunParamsName != null) {
                    scriptContext.RunParams = scriptContext0[info.ParentRunParamsName];
                }
            }
            //初始化完之后调用controller
            InvokeController(scriptContext);

            //有了这个tagInfo，可以只renderBody只运行这个控件的前面部分
            StringBuilder output = new StringBuilder();
            //告诉拦截器需要tagInfo
            if (interceptor is INeedTagInfo) {
                ((INeedTagInfo)interceptor).SetTagInfo(info);
            }
            //运行这个ts
            info.TagScript.Run(scriptContext, new HtmlTextWriter(output), interceptor);

            return output.ToString();
        }

        /// <summary>
        /// clientId must split on '$' into exactly three parts; for example "page$list$orders"
        /// yields "orders", and any other count throws.
        /// </summary>
        private static string GetControlId(string clientId)
        {
            var parts = clientId.Split('$');
            if (parts.Length != 3){
                throw new InvalidOperationException("clientId 不对：" + clientId);                
            }
            return parts[2];
        }

        /// <summary>
        /// Shared base for the interceptors. RunTag hands over the TagInfo through the explicit
        /// INeedTagInfo implementation before the tag script runs. Subclasses set fullUpdate in
        /// their constructors.
        /// </summary>
        private class CustomViewScriptInterceptor : INeedTagInfo
        {
            protected bool fullUpdate;
            protected TagInfo tagInfo;

            void INeedTagInfo.SetTagInfo(TagInfo tagInfo)
            {
                this.tagInfo = tagInfo;
            }
        }

        /// <summary>
        /// Used only for full updates, to render the entire list body for the tag.
        /// </summary>
        private class ListViewRenderBodyInterceptor : IScriptInterceptor
        {
            private TagInfo tagInfo;

            public ListViewRenderBodyInterceptor(TagInfo tagInfo)
            {
                this.tagInfo = tagInfo;
            }

            public void DoTag(HtmlTextWriter writer, ITag tag)
            {
                IListView listView = GetListView(tag, tagInfo);

                listView.RenderBody(writer);
            }
        }

        private class ListViewAddRowInterceptor : CustomViewScriptInterceptor, IScriptInterceptor
        {
            private IHashObject rowData;

            public ListViewAddRowInterceptor(IHashObject rowData, bool fullUpdate)
            {
                this.rowData = rowData;
                this.fullUpdate = fullUpdate;
            }

            public void DoTag(HtmlTextWriter writer, ITag tag)
            {
                IListView listView = GetListView(tag, tagInfo);

                listView.AddRow(rowData);

                // Without fullUpdate the new row is rendered alone, and only when the list has no
                // pager; with a pager nothing is written here.
                if (!fullUpdate) {
                    if (!listView.HasPager) {
                        listView.RenderRow(writer, rowData);
                    }
                } else {
                    // Re-renders the whole body by running the tag script again inside this DoTag,
                    // writing to the same writer.
                    ListViewRenderBody(tag.Context, writer, tagInfo);
                }
            }
        }

        private class ListViewModifyRowInterceptor : CustomViewScriptInterceptor, IScriptInterceptor
        {
            private IHashObject rowData;

            public ListViewModifyRowInterceptor(IHashObject rowData, bool fullUpdate)
            {
                this.rowData = rowData;
                this.fullUpdate = fullUpdate;
            }

            public void DoTag(HtmlTextWriter writer, ITag tag)
            {
                IListView listView = GetListView(tag, tagInfo);

                listView.ModifyRow(rowData);

                if (!fullUpdate) {
                    listView.RenderRow(writer, rowData);
                } else {
                    ListViewRenderBody(tag.Context, writer, tagInfo);
                }
            }
        }

        private class ListViewExecuteRowCommandInterceptor : CustomViewScriptInterceptor, IScriptInterceptor
        {
            private object keyValue;
            private string command;
            private IHashObject rowData;

            public ListViewExecuteRowCommandInterceptor(object keyValue, string command, IHashObject rowData, bool fullUpdate)
            {
                this.keyValue = keyValue;
                this.command = command;
                this.rowData = rowData;
                this.fullUpdate = fullUpdate;
            }

            public void DoTag(HtmlTextWriter writer, ITag tag)
            {
                IListView listView = GetListView(tag, tagInfo);

                listView.ExecuteRowCommand(keyValue, command, rowData);

                if (!fullUpdate) {
                    listView.RenderRow(writer, rowData);
                } else {
                    ListViewRenderBody(tag.Context, writer, tagInfo);
                }
            }
        }

        private class ListViewDeleteRowInterceptor : CustomViewScriptInterceptor, IScriptInterceptor
        {
            private object keyValue;
            private IHashObject otherParams;

            public ListViewDeleteRowInterceptor(object keyValue, bool fullUpdate, IHashObject otherParams)
            {
                this.keyValue = keyValue;
                this.fullUpdate = fullUpdate;
                this.otherParams = otherParams;
            }

            public void DoTag(HtmlTextWriter writer, ITag tag)
            {
                IListView listView = GetListView(tag, tagInfo);

                listView.DeleteRow(keyValue, otherParams);

                // A partial delete writes nothing.
                if (fullUpdate) {
                    ListViewRenderBody(tag.Context, writer, tagInfo);
                }
            }
        }

        private class ListViewUpdatePageInterceptor : CustomViewScriptInterceptor, IScriptInterceptor
        {
            private IHashObject queryParams;
            private int pageIndex;
            private string newPagerHtml;
            private object pagerDataSummary;

            public ListViewUpdatePageInterceptor(IHashObject queryParams, int pageIndex)
            {
                this.queryParams = queryParams;
                this.pageIndex = pageIndex;
            }

            public void DoTag(HtmlTextWriter writer, ITag tag)
            {
                IListView listView = GetListView(tag, tagInfo);

                StringBuilder pagerOutput = new StringBuilder();
                // The body goes to the tag's writer and the pager to its own buffer. The summary
                // comes back through the field, which ListViewUpdatePage reads afterwards.
                listView.UpdatePage(writer, new HtmlTextWriter(pagerOutput), queryParams, pageIndex, out pagerDataSummary);
                newPagerHtml = pagerOutput.ToString();
            }

            public object PagerDataSummary
            {
                get { return pagerDataSummary; }
            }

            public string NewPagerHtml
            {
                get { return newPagerHtml; }
            }
        }

        private class CustomViewUpdateBodyInterceptor : CustomViewScriptInterceptor, IScriptInterceptor
        {

            public void DoTag(HtmlTextWriter writer, ITag tag)
            {
                // The tag must implement ICustomView, otherwise GetView throws.
                var customView = GetView<ICustomView>(tag, tagInfo);

                customView.RenderBody(writer);
            }
        }

        /// <summary>
        /// Switches the existing context to the UpdateControl stage and initializes its controller
        /// again before rerunning the tag script, so the body is rendered after the row operation
        /// has run.
        /// </summary>
        private static void ListViewRenderBody(ScriptContext scriptContext, HtmlTextWriter writer, TagInfo tagInfo)
        {
            scriptContext.InitPageStage(PageStage.UpdateControl);
            scriptContext.PageInfo.Controller.Initialize();
            tagInfo.TagScript.Run(scriptContext, writer, new ListViewRenderBodyInterceptor(tagInfo));
        }

        private static IListView GetListView(ITag tag, TagInfo tagInfo)
        {
            return GetView<IListView>(tag, tagInfo);
        }

        /// <summary>
        /// Rejects tags that are not T, then treats the tag as a WebControl. It restores the
        /// control's ID as the last '$' part of the script's ClientID and sets its client id. It
        /// gives the control a new PageTag root that shares its context and lets tags implementing
        /// ICustomViewBeforeUpdate bind before the view is used.
        /// </summary>
        private static T GetView<T>(ITag tag, TagInfo tagInfo)
        {
            if (!(tag is T)) {
                throw new InvalidOperationException(tag.GetType().Name + " 没有实现 " + typeof(T).Name + " 接口");
            }
            var webControl = (WebControl)tag;

            //赋予这个旧的控件以原来的ID和ClientId
            var clientId = tagInfo.TagScript.ClientID;
            var strs = clientId.Split(new char[] { '$' });
            webControl.ID = strs[strs.Length - 1];
            webControl.SetClientID(clientId);
            //为了让tag不报错，脚本中应该给他一个Root
            webControl.Root = new PageTag();
            webControl.Root.Context = webControl.Context;

            //如果还没有绑定，就绑定。这步是必须的
            if (tag is ICustomViewBeforeUpdate)
                ((ICustomViewBeforeUpdate)tag).BeforeUpdate();

            return (T)tag;
        }

        /// <summary>
        /// Lets RunTag pass the located TagInfo to the interceptors that accept it.
        /// </summary>
        private interface INeedTagInfo
        {
            void SetTagInfo(TagInfo tagInfo);
        }
    }
}
