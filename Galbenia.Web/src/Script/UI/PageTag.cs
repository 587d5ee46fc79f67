/*
 * Renders the root tag of a page in one of three ways, chosen per request: a full HTML document
 * for ordinary requests, a length-prefixed delta stream for asynchronous requests, or a div
 * fragment when the page runs as a part inside another page. While the body renders, child
 * controls call back into this tag to register CSS links, script includes, style and script
 * blocks, init scripts, validation types and control IDs. The tag collects these and emits them
 * only after the body is done, which is why the body is always buffered first. A page part hands
 * its collected resources and init script up to the root tag found on the context, and the root
 * wraps all init scripts in one client init function. Page identity (ID, InternalID, ConfigGUID)
 * is derived lazily from the controller name and the request parameters. Rendered body HTML can be
 * kept in a shared, locked cache keyed by page ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script.Internal;
using Galbenia.Web.Validation;
using Galbenia.Web.Configuration;
using System.Collections;
using System.Data;
using Galbenia.Web.Html;
using System.Collections.Specialized;
using Galbenia.Logging;
using Galbenia.Common;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Root tag of a page, holding all per-page registrations until rendering ends; the attributes
    /// list the tag types accepted and refused as direct children.
    /// </summary>
    [NotChildType(typeof(TabPage), typeof(Column), typeof(Content.HintMenuItem), typeof(Content.PanelCaption), typeof(Content.PanelTab), typeof(Content.LinkCommandParam), typeof(Content.CustomColumn))]
    [ChildType(typeof(WebControl), typeof(Hotkey), typeof(LiteralControl), typeof(WebServiceTag), typeof(Core.RunTag), typeof(Actions.Report), typeof(Doc.SimpleHtmlTag), TypeName = "Control")]
    public class PageTag : Tag
    {
        #region 字段
        /// <summary>
        /// Separates the length, type and content of each block in the asynchronous delta stream;
        /// see DoPrepareDeltaBlock.
        /// </summary>
        private const char LengthEncodeDelimiter = '|';
        /// <summary>
        /// Copied from the writer's Indenting flag in DoTag; when set, generated script gets line
        /// breaks and four-space indents.
        /// </summary>
        private bool isDebuggingOutput;
        /// <summary>
        /// False only for Internet Explorer below major version 6; such browsers get no script
        /// includes and a single alert in place of the page script.
        /// </summary>
        private bool isSupportedBrowser = true;
        private bool fullWindow;
        private bool allowResize = true;
        private int minWidth;
        private int minHeight;
        /// <summary>
        /// Default title text; DoRenderDelta sends the title as a pageTitle block unless it is set
        /// to empty.
        /// </summary>
        private string title = "无标题页";
        private string icon = String.Empty;
        private string id;
        private string configGUID;
        private string charset = GalbeniaWebSection.ApplicationSettings.DefaultEncodingName;
        private string skinName;
        /// <summary>
        /// Object bound on the client with form.dataBind; a DataTable or DataRow is converted when
        /// assigned, see DataSource.
        /// </summary>
        private object dataSource;
        private string cssClass;
        /// <summary>
        /// Raw action spec of the form "TypeName, script1, script2", split by InitActionType into
        /// actionTypeName and actionScriptPaths.
        /// </summary>
        private string actionType;
        private string onResize;
        private string onLoaded;
        private string onClose;
        private string onChange;
        private string onActive;
        private string onDeactive;
        private string closeButton;
        private CssStyleCollection style = new CssStyleCollection();
        private HAlign hAlign = HAlign.Left;
        private VAlign vAlign = VAlign.Top;
        /// <summary>
        /// Client ID of the control to focus; sent as its own delta block or passed to
        /// form.focusActiveControl.
        /// </summary>
        private string activeControl;
        private string[] actionScriptPaths;
        private string actionTypeName;
        /// <summary>
        /// "$&lt;ID&gt;$__action" when an action type name exists, otherwise null; null turns off
        /// action creation, action.initialize() and delegate wrapping of event handlers.
        /// </summary>
        private string actionId;
        /// <summary>
        /// Created on first read of the Serializer property.
        /// </summary>
        private JavaScriptSerializer serializer;
        /// <summary>
        /// Null until the first AddStyleBlock call; the null checks elsewhere treat null as no
        /// blocks.
        /// </summary>
        private IList<string> styleBlocks;
        /// <summary>
        /// Null until the first AddScriptBlock call; rendered raw, ahead of any init function.
        /// </summary>
        private IList<string> scriptBlocks;
        /// <summary>
        /// Keyed registrations: registering an existing key replaces its URL but keeps its first
        /// position, so each key is emitted once in first-registration order.
        /// </summary>
        private NameValueCollection cssLinks = new NameValueCollection();
        private NameValueCollection scriptIncludes = new NameValueCollection();
        /// <summary>
        /// Written after all ordinary includes in a full page; a page part passes them to the root
        /// as ordinary includes.
        /// </summary>
        private NameValueCollection afterScriptIncludes = new NameValueCollection();
        /// <summary>
        /// Script lines placed inside the form initializer, after form and action are declared, in
        /// the order they were added.
        /// </summary>
        private IList<string> initScripts = new List<string>();
        /// <summary>
        /// Maps a validation node name to the type whose rules are rendered for it; the empty name
        /// is used for the data source type.
        /// </summary>
        private Dictionary<string, Type> validationTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Control ID to ScriptControl, used by AddControl to reject a second control with the same
        /// ID.
        /// </summary>
        private Hashtable controls = new Hashtable();
        /// <summary>
        /// Last number handed out per prefix by GetControlID.
        /// </summary>
        private Hashtable controlIds = new Hashtable();
        /// <summary>
        /// Concatenated init scripts handed up by page parts; a non-null value makes this page emit
        /// its init function even without init scripts of its own.
        /// </summary>
        private string pagePartInitScripts;
        /// <summary>
        /// IDs of page parts rendered into this page, sent to the client through form._addChilds.
        /// </summary>
        private IList<string> pagePartIDs;
        private NameValueCollection metas;
        private string internalId;
        /// <summary>
        /// Request-parameter suffix cached by GetPostfix; an empty result is not cached and is
        /// recomputed on each call.
        /// </summary>
        private string _postfix;
        /// <summary>
        /// When true, the form configuration stored under ConfigGUID is loaded and sent with
        /// form.set_configData.
        /// </summary>
        public bool HasConfigData;
        private int configID;
        #endregion

        public PageTag()
        {
        }

        /// <summary>
        /// Records browser support and debug mode, parses the action type, makes sure a cache entry
        /// exists for this page's ID, then picks the page-part, delta or full-page path.
        /// InitActionType must run first, since actionId and actionScriptPaths are read by all
        /// three paths.
        /// </summary>
        public override void DoTag(HtmlTextWriter writer)
        {
            HttpRequest request = context.Request;
            // A null request (non-web run) counts as supported; otherwise only IE below major
            // version 6 is rejected, e.g. IE 5 gives false, while IE 6 or any other browser name
            // gives true.
            isSupportedBrowser = request == null || (request.Browser.Browser != "IE" || request.Browser.MajorVersion >= 6);
            isDebuggingOutput = writer.Indenting;
            InitActionType();
            if (TagScript.GspxResolveCache != null)
            {
                // The cache is shared across requests, so every read and write of it happens under
                // a lock on the dictionary itself.
                lock (TagScript.GspxResolveCache)
                {
                    if (!TagScript.GspxResolveCache.ContainsKey(this.ID))
                    {
                        TagScript.GspxResolveCache.Add(this.ID, new TagScript.GspxResolveItem());
                    }
                }
            }
                            
            // A page running as a part of another page renders only its fragment; otherwise async
            // requests get the delta stream and ordinary ones the whole document.
            if (context.PageStage != PageStage.RunPagePart)
            {
                if (!IsAsyncRequest)
                {// 同步请求
                    DoRenderPage(writer);
                }
                else
                {// 异步请求
                    DoRenderDelta(writer);
                }
            }
            else
            {
                DoRenderPagePart(writer);
            }
        }

        /// <summary>
        /// Sets actionId only when a type name exists, e.g. page ID "k3" gives "$k3$__action".
        /// </summary>
        private void InitActionType()
        {
            ParseActionType(actionType, out actionTypeName, out actionScriptPaths);
            if (!String.IsNullOrEmpty(actionTypeName))
            {
                actionId = "$" + this.ID + "$__action";
            }
        }

        /// <summary>
        /// Splits an action spec at commas: "App.EditAction, js/a.js, js/b.js" gives the trimmed
        /// name "App.EditAction" and the paths ["js/a.js", "js/b.js"]. Without a comma the whole
        /// string is the name, untrimmed, and the paths are null; a null spec gives null for both.
        /// </summary>
        private static void ParseActionType(string actionType, out string actionTypeName, out string[] actionScriptPaths)
        {
            if (actionType != null)
            {
                string[] parts = actionType.Split(',');
                if (parts.Length >= 2)
                {
                    actionTypeName = parts[0].Trim();
                    actionScriptPaths = new string[parts.Length - 1];
                    for (int i = 1; i < parts.Length; i++)
                    {
                        actionScriptPaths[i - 1] = parts[i].Trim();
                    }
                    return;
                }
                else
                {
                    actionTypeName = actionType;
                    actionScriptPaths = null;
                    return;
                }
            }
            actionTypeName = null;
            actionScriptPaths = null;
        }

        /// <summary>
        /// Splits the comma-separated TestJs query value into trimmed paths, e.g. "a.js, b.js"
        /// gives ["a.js", "b.js"]; null gives null.
        /// </summary>
        private static string[] ParseTestJs(string testJs)
        {
            if (testJs != null)
            {
                string[] parts = testJs.Split(',');
                string[] jsPath = new string[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    jsPath[i] = parts[i].Trim();
                }
                return jsPath;
            }
            return null;
        }

        /// <summary>
        /// Turns a handler value into a script expression. Values accepted by
        /// InlineEventHandler.Parse come back in the form it leaves them in. Without an action,
        /// every name is returned unchanged. A name with a dot after its first character is taken
        /// as a full reference. Any other name is bound to the page action, e.g. "save" becomes
        /// $createDelegate($k3$__action,"save").
        /// </summary>
        internal string GetScriptEvent(string method)
        {
            if (InlineEventHandler.Parse(ref method)) return method;
            if (actionId == null) return method;
            int i = method.IndexOf('.');
            return i > 0 ? method : "$createDelegate(" + actionId + ",\"" + method + "\")";
        }

        /// <summary>
        /// Hands out numbered IDs per prefix, starting at 1: the first call with "btn" gives "btn1"
        /// and the next gives "btn2"; each prefix counts separately.
        /// </summary>
        internal string GetControlID(string prefix)
        {
            int id;
            if (!controlIds.ContainsKey(prefix))
            {
                id = 1;
            }
            else
            {
                id = (int)controlIds[prefix] + 1;
            }
            controlIds[prefix] = id;
            return prefix + id;
        }

        /// <summary>
        /// Prefixes a control ID with the page ID so controls of different pages on one client stay
        /// apart, e.g. "name" on page "k3" gives "$k3$name"; null or empty is returned unchanged.
        /// </summary>
        public string GetControlClientID(string id)
        {
            string clientId = id;
            if (!String.IsNullOrEmpty(id))
            {
                clientId = "$" + this.ID + "$" + id;
            }
            return clientId;
        }

        /// <summary>
        /// Resolved on each read: the skin stored for the session wins, then the skin set on this
        /// tag, then the configured default.
        /// </summary>
        public string SkinName
        {
            get
            {
                string skinName;
                skinName = UserSkinInfo.GetSkinName(context.Session);
                if (!String.IsNullOrEmpty(skinName))
                {
                    return skinName;
                }
                else
                {
                    if (String.IsNullOrEmpty(this.skinName))
                    {
                        return GalbeniaWebSection.ApplicationSettings.DefaultSkinName;
                    }
                    else
                    {
                        return this.skinName;
                    }
                }
            }
            set
            {
                this.skinName = value;
            }
        }

        /// <summary>
        /// Relative skin folder, e.g. "blue" gives "skins/blue/".
        /// </summary>
        private string GetSkinBasePath(string skinName)
        {
            return "skins/" + skinName + "/";
        }

        private string SkinBasePath
        {
            get
            {
                return GetSkinBasePath(this.SkinName);
            }
        }

        /// <summary>
        /// Renders this page as a div fragment inside a running root page. Script includes are
        /// registered first so they are handed up too. After the body renders, every CSS link,
        /// script include and style block collected here is re-registered on the root tag, with
        /// after-includes becoming ordinary includes there. This part's init script, built with the
        /// async flag off, is appended to the root's page-part scripts together with this part's
        /// ID.
        /// </summary>
        private void DoRenderPagePart(HtmlTextWriter writer)
        {
            CheckRegisterOtherScriptInclude();
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(CssClass);
            writer.WriteIdAttribute(ID);
            InvokeBody(writer);
            writer.WriteEndTag();

            // The context's root tag is cast to PageTag; its DoPrepareScript later emits the
            // collected part scripts inside its own init function.
            PageTag pageTag = (PageTag)context.RootTag;
            string key;
            foreach (object item in cssLinks)
            {
                key = (string)item;
                pageTag.RegisterCssLink(key, cssLinks[key]);
            }
            foreach (object item in scriptIncludes)
            {
                key = (string)item;
                pageTag.RegisterScriptInclude(key, scriptIncludes[key]);
            }
            foreach (object item in afterScriptIncludes)
            {
                key = (string)item;
                pageTag.RegisterScriptInclude(key, afterScriptIncludes[key]);
            }
            if (styleBlocks != null)
            {
                foreach (string style in styleBlocks)
                {
                    pageTag.AddStyleBlock(style);
                }
            }
            StringBuilder script = new StringBuilder();
            DoPrepareInitScript(script, false);
            // A part with no init scripts and no child parts produces an empty script, so it is
            // neither added nor listed as a child form.
            if (script.Length > 0)
            {
                ScriptAppendLine(script);
                pageTag.AddPagePartInitScript(script.ToString());
                pageTag.AddPagePart(ID);
            }
        }

        /// <summary>
        /// Writes the full HTML document. The body is rendered first into a separate buffer because
        /// controls register CSS links, style blocks and scripts while they render. The head, which
        /// lists those registrations, is written only afterwards, and the buffered body is copied
        /// after it. Framework, skin and language resources are registered before the body, so they
        /// come ahead of control resources in the output order.
        /// </summary>
        internal void DoRenderPage(HtmlTextWriter writer)
        {
            string rootPath = GalbeniaWebResourceRootPath;
            string skinPath = GetSkinPath(rootPath);
            RegisterCssLink("__common", rootPath + "skins/common.css");
            RegisterCssLink("__skin", skinPath + "skin.css");
            IList<string> additionalCssList = GalbeniaWebSection.ApplicationSettings.AdditionalCssList;
            if (additionalCssList != null)
            {
                string cssPath;
                foreach (string css in additionalCssList)
                {
                    // Entries starting with "~/" are application-relative and resolved by the
                    // context; any other entry is taken as a web resource of the configured pages
                    // assembly.
                    cssPath = css.StartsWith("~/") ? context.ConvertUrl(css) : Page.GetWebResourceUrl(GalbeniaWebSection.ApplicationSettings.PagesAssembly, css);
                    RegisterCssLink(cssPath);
                }
            }
			
			
            RegisterScriptInclude("__skin", skinPath + "skin.js");

            // A failure to get the language script URL is logged, and the page renders without a
            // language include.
            if (Settings.ILanguage != null)
            {
                string languageScriptUrl = null;
                try
                {
                    CultureInfo n = new CultureInfo(1);
                    languageScriptUrl = Settings.ILanguage.GetScriptUrl(null);
                }
                catch (System.Exception ex)
                {
                    Galbenia.Logging.Log.Error("获取语言包地址出错---------Settings.ILanguage.GetScriptUrl()");
                }
                if (!string.IsNullOrEmpty(languageScriptUrl))
                {
                    RegisterScriptInclude("__language", languageScriptUrl);
                }
            }
            
            RegisterGalbeniaScripts();
            if (GalbeniaWebSection.ApplicationSettings.IsWebUnitAssembly)
            {
                RegisterScriptResourceInclude("Galbenia.WebUnit", "js/assert.js");
            }

            StringBuilder bodyWriter = new StringBuilder(65536);
            HtmlTextWriter htmlBodyWriter = new HtmlTextWriter(bodyWriter, writer.Indenting);
            htmlBodyWriter.WriteBeginBody();
            htmlBodyWriter.WriteClassAttribute(HtmlUtils.JoinCssClass(SkinName, CssClass));
            htmlBodyWriter.WriteStyleAttribute(style.Value);
            htmlBodyWriter.PageId = ID;
            // When GspxResolveCache is on, the body is not executed here. Only a loading
            // placeholder is written; the same setting makes RegisterGalbeniaScripts add the grid,
            // controlsEx and content scripts.
            if (Settings.GspxResolveCache == false)
            {
                InvokeBody(htmlBodyWriter);
            }
            else
            {
                htmlBodyWriter.WriteText("<div id=\"LoadingFirst\">欢迎访问，正在加载...</div>");
            }
            CheckRegisterOtherScriptInclude();
            // Unsupported browsers get no script includes at all; DoRenderScript gives them only
            // an alert.
            if (isSupportedBrowser)
            {
                // Ordinary includes come before after-includes, each group in registration order.
                for (int i = 0; i < scriptIncludes.Count; i++)
                {
                    htmlBodyWriter.WriteScriptInclude(scriptIncludes[i]);
                }
                for (int i = 0; i < afterScriptIncludes.Count; i++)
                {
                    htmlBodyWriter.WriteScriptInclude(afterScriptIncludes[i]);
                }
            }
            // The script element is written only when there is something to run: own init scripts,
            // page-part scripts or raw script blocks.
            if (initScripts.Count > 0 || pagePartInitScripts != null || scriptBlocks != null)
            {
                DoRenderScript(htmlBodyWriter, rootPath, SkinName, skinPath);
            }
            htmlBodyWriter.WriteEndTag();
            // Head order: title, content type, meta tags, icon, CSS links and style blocks, then a
            // fixed inline script.
            writer.WriteBeginHtml();
            writer.WriteBeginHead();
            writer.WriteTitle(title);
            writer.WriteContentType(charset);
            AddOtherMetas(writer);
            AddWebIcon(writer);
            AddCssStyle(writer);
            AddSougouInject(writer);
            writer.WriteEndTag();
            writer.Write(bodyWriter.ToString());
            writer.WriteEndHtml();
        }
        /// <summary>
        /// Writes an inline script that defines an object on window whose check function does
        /// nothing.
        /// </summary>
        private void AddSougouInject(HtmlTextWriter writer)
        {
            writer.WriteBeginScript();
            writer.WriteText("window.__sogou_secure_input ={};window.__sogou_secure_input.check = function() {};");
            writer.WriteEndTag();
        }

        /// <summary>
        /// Links are written in registration order; a style element is opened only when at least
        /// one style block exists, and all blocks go into that one element.
        /// </summary>
        private void AddCssStyle(HtmlTextWriter writer)
        {
            for (int i = 0; i < cssLinks.Count; i++)
            {
                writer.WriteCssLink(cssLinks[i]);
            }
            bool hasStyleBlocks = styleBlocks != null && styleBlocks.Count > 0;
            if (hasStyleBlocks) writer.WriteBeginStyle();
            {
                if (hasStyleBlocks)
                {
                    for (int i = 0; i < styleBlocks.Count; i++)
                    {
                        writer.WriteText(styleBlocks[i]);
                    }
                }
            }
            if (hasStyleBlocks) writer.WriteEndTag();
        }

        /// <summary>
        /// Writes a shortcut-icon link only when Icon is non-empty.
        /// </summary>
        private void AddWebIcon(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(this.icon))
            {
                writer.WriteBeginTag("link");
                writer.WriteAttribute("rel", "shortcut icon");
                writer.WriteAttribute("type", "image/x-icon");
                writer.WriteAttribute("href", icon);
                writer.WriteEndInlineTag();
            }
        }

        /// <summary>
        /// A skin registered with ThemeManager is served from its own assembly's resource root;
        /// otherwise the path is built under the Galbenia root.
        /// </summary>
        private string GetSkinPath(string rootPath)
        {
            // Without a registered skin, e.g. root "/r/" and skin "blue" give "/r/skins/blue/".
            string skinPath = rootPath + SkinBasePath;
            SkinInfo skinInfo = null;
            if (ThemeManager.TryGetSkin(SkinName, out skinInfo))
            {
                rootPath = context.IsWeb ? PageInfo.GetAssemblyWebResourceRootPath(skinInfo.Assembly.GetName().Name, true) : String.Empty;
                skinPath = rootPath + skinInfo.SkinPath;
            }
            return skinPath;
        }

        /// <summary>
        /// Always writes the X-UA-Compatible http-equiv meta first, then each Metas entry as a name
        /// meta.
        /// </summary>
        private void AddOtherMetas(HtmlTextWriter writer)
        {
            WriteMeta(writer, "X-UA-Compatible", "IE=edge", "http-equiv");
            if (metas == null) return;
            foreach (string name in metas.Keys)
            {
                WriteMeta(writer, name, metas[name], "");
            }
        }

        /// <summary>
        /// nameKey picks the attribute that carries name; an empty nameKey means the plain name
        /// attribute.
        /// </summary>
        private void WriteMeta(HtmlTextWriter writer, string name, string content, string nameKey)
        {
            writer.WriteBeginTag("meta");
            writer.WriteAttribute(string.IsNullOrEmpty(nameKey) ? "name" : nameKey, name);
            writer.WriteAttribute("content", content);
            writer.WriteEndTag();
        }

        /// <summary>
        /// Writes the reply for an asynchronous request as a sequence of delta blocks instead of an
        /// HTML document. The HTML is produced before the style, include and script blocks because
        /// rendering the body is what fills those collections. Block order: pageId, pageTitle when
        /// set, hAlign only when not Left (as its integer value), showVersionTips, html,
        /// styleBlock, one scriptInclude per include, scriptBlock, activeControl. After-includes
        /// are not part of this stream.
        /// </summary>
        private void DoRenderDelta(HtmlTextWriter writer)
        {
            CheckRegisterOtherScriptInclude();
            StringBuilder blocks = new StringBuilder();
            DoPrepareDeltaBlock(blocks, "pageId", ID);
            if (!String.IsNullOrEmpty(title))
            {
                DoPrepareDeltaBlock(blocks, "pageTitle", this.title);
            }
            string html = GetHtml(writer);
            if (hAlign != HAlign.Left)
            {
                DoPrepareDeltaBlock(blocks, "hAlign", ((int)hAlign).ToString());
            }

            // Sent on every reply; if the setting read gives null, DoPrepareDeltaBlock sends an
            // empty block.
            DoPrepareDeltaBlock(blocks, "showVersionTips", Galbenia.Configuration.AppSettings.GetString("Galbenia.ShowVersionTips"));

            DoPrepareDeltaBlock(blocks, "html", html);

            if (styleBlocks != null && styleBlocks.Count > 0)
            {
                DoPrepareDeltaBlock(blocks, "styleBlock", GetStyleBlocks());
            }

            for (int i = 0; i < scriptIncludes.Count; i++)
            {
                DoPrepareDeltaBlock(blocks, "scriptInclude", scriptIncludes[i]);
            }
            if (initScripts.Count > 0 || pagePartInitScripts != null || scriptBlocks != null)
            {
                // With isAsync true, the script skips the global variables, client settings and
                // focus call, and the form is fetched with its async flag set.
                DoPrepareDeltaBlock(blocks, "scriptBlock", DoPrepareScript(true, null, null, ""));
            }
            if (!String.IsNullOrEmpty(activeControl))
            {
                DoPrepareDeltaBlock(blocks, "activeControl", activeControl);
            }
            writer.Write(blocks.ToString());
        }

        /// <summary>
        /// Returns the body HTML for a delta reply. A cached result for this page ID is reused as
        /// it is, which skips rendering the body. Otherwise the body is rendered into a fresh
        /// buffer, wrapped according to the vertical alignment, and offered to the cache.
        /// </summary>
        private string GetHtml(HtmlTextWriter writer)
        {
            string html;
            TagScript.GspxResolveItem item = null;
            if (TagScript.GspxResolveCache != null)
            {
                lock (TagScript.GspxResolveCache)
                {
                    TagScript.GspxResolveCache.TryGetValue(this.ID, out item);
                }
            }
            if (item != null && !String.IsNullOrEmpty(item.GspxResolved))
            {
                html = item.GspxResolved;
            }
            else
            {
                StringBuilder bodyWriter = new StringBuilder(65536);
                HtmlTextWriter htmlWriter = new HtmlTextWriter(bodyWriter, writer.Indenting);
                htmlWriter.PageId = ID;
                // Top alignment needs only a div carrying class and style; other alignments use a
                // full-height one-cell table whose cell sets valign, and that table carries no
                // class or style.
                bool alignTop = vAlign == VAlign.Top;
                if (alignTop)
                {
                    htmlWriter.WriteBeginDiv();
                    htmlWriter.WriteClassAttribute(CssClass);
                    htmlWriter.WriteStyleAttribute(style.Value);
                }
                else
                {
                    htmlWriter.WriteBeginTable();
                    htmlWriter.WriteTableAttribute();
                    htmlWriter.WriteHeightAttribute("100%");
                    htmlWriter.WriteBeginTr();
                    htmlWriter.WriteBeginTd();
                    htmlWriter.WriteVAlignAttribute(vAlign);
                }
                InvokeBody(htmlWriter);
                // Closes the td and tr; the WriteEndTag after this block closes the div or the
                // table.
                if (!alignTop)
                {
                    htmlWriter.WriteEndTag();
                    htmlWriter.WriteEndTag();
                }
                htmlWriter.WriteEndTag();
                CachedGspxResolve(htmlWriter);
                html = bodyWriter.ToString();
            }
            return html;
        }

        /// <summary>
        /// Saves the rendered buffer in this page's cache entry when the cache is enabled. If no
        /// entry exists yet, only an empty entry is added, so the HTML gets stored on a later
        /// render. The second lookup repeats the check under the lock because another request can
        /// add the entry between the two locked sections.
        /// </summary>
        private void CachedGspxResolve(HtmlTextWriter writer)
        {
            string pageId = writer.PageId;
            if (TagScript.GspxResolveCache == null)
            {
                return;
            }
            TagScript.GspxResolveItem item;
            bool found;
            lock (TagScript.GspxResolveCache)
            {
                found = TagScript.GspxResolveCache.TryGetValue(pageId, out item);
                if (found)
                {
                    TagScript.GspxResolveCache[this.ID].GspxResolved = writer.Buffer;
                }
            }
            if (!found)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(TagScript.GspxResolveCache, ref lockTaken);
                    if (!TagScript.GspxResolveCache.TryGetValue(pageId, out item))
                    {
                        TagScript.GspxResolveCache.Add(pageId, new TagScript.GspxResolveItem());
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(TagScript.GspxResolveCache);
                }
            }
        }

        /// <summary>
        /// Joins style blocks one per line and makes their url("...") references point under the
        /// page's script folder, e.g. ScriptPath "mod/edit.js" and resource base B turn
        /// url("a.png") into url("Bmod/a.png"). Only the double-quoted url(" form is rewritten, and
        /// a script path with no slash after its first character adds no folder.
        /// </summary>
        private string GetStyleBlocks()
        {
            StringBuilder styleBlock = new StringBuilder();
            for (int i = 0; i < styleBlocks.Count; i++)
            {
                styleBlock.AppendLine(styleBlocks[i]);
            }
            string sb = styleBlock.ToString();
            string path = context.PageInfo.ScriptPath;
            int pos = path.LastIndexOf('/');
            string pagebase = GetWebResourceBasePath();
            if (pos > 0)
            {
                pagebase += path.Substring(0, pos + 1);
            }
            sb = sb.Replace("url(\"", "url(\"" + pagebase);
            return sb;
        }

        /// <summary>
        /// Builds a redirect block in the same length-prefixed format as the page delta stream.
        /// </summary>
        internal static void PrepareAsyncPageRedirectBlock(StringBuilder output, string content)
        {
            DoPrepareDeltaBlock(output, "redirect", content);
        }

        /// <summary>
        /// Builds an error block in the same length-prefixed format as the page delta stream.
        /// </summary>
        internal static void PrepareAsyncPageErrorBlock(StringBuilder output, string content)
        {
            DoPrepareDeltaBlock(output, "error", content);
        }


        /// <summary>
        /// Appends one block as length|type|content|, with the length counted in UTF-16 chars under
        /// the invariant culture, e.g. type "pageId" and content "k3" give "2|pageId|k3|". The
        /// length prefix lets the content contain the delimiter itself; null content is sent with
        /// length 0.
        /// </summary>
        private static void DoPrepareDeltaBlock(StringBuilder output, string type, string content)
        {
            if (content == null) content = string.Empty;
            output.Append(content.Length.ToString(CultureInfo.InvariantCulture)).Append(LengthEncodeDelimiter);
            output.Append(type).Append(LengthEncodeDelimiter);
            output.Append(content).Append(LengthEncodeDelimiter);
        }

        #region 属性

        public bool IsAsyncRequest
        {
            get
            {
                return context.IsAsyncRequest;
            }
        }

        /// <summary>
        /// Empty outside a web context, so resource URLs become bare relative paths there.
        /// </summary>
        private string GalbeniaWebResourceRootPath
        {
            get
            {
                return context.IsWeb ? PageInfo.GetAssemblyWebResourceRootPath("Galbenia.Web", true) : String.Empty;
            }
        }

        private string GalbeniaScriptResourceRootPath
        {
            get
            {
                return context.IsWeb ? PageInfo.GetAssemblyWebResourceRootPath("Galbenia.Web", false) : String.Empty;
            }
        }

        /// <summary>
        /// Four spaces in debugging output, otherwise null, which StringBuilder.Append treats as
        /// nothing.
        /// </summary>
        private string GetIdent()
        {
            return isDebuggingOutput ? new string(' ', 4) : null;
        }

        /// <summary>
        /// Wraps the page script in a script element; an unsupported browser gets a fixed alert
        /// message instead.
        /// </summary>
        private void DoRenderScript(HtmlTextWriter writer, string rootPath, string skinName, string skinPath = null)
        {
            writer.WriteBeginScript();
            if (isSupportedBrowser)
            {
                writer.Write(DoPrepareScript(false, rootPath, skinName, skinPath));
            }
            else
            {
                writer.Write("alert('当前浏览器的版本低于6.0，请升级到更高版本后再使用本系统');");
            }
            writer.WriteEndTag();
        }

        /// <summary>
        /// Raw script blocks run at top level, before any init function, and are emitted exactly as
        /// given.
        /// </summary>
        private void DoPrepareGspxScriptBlock(StringBuilder script)
        {
            if (scriptBlocks != null && scriptBlocks.Count > 0)
            {
                for (int i = 0; i < scriptBlocks.Count; i++)
                {
                    script.Append(scriptBlocks[i]);
                }
                ScriptAppendLine(script);
            }
        }

        private void ScriptAppendLine(StringBuilder script)
        {
            if (isDebuggingOutput)
            {
                script.AppendLine();
            }
        }

        /// <summary>
        /// Builds the body of the form initializer. It declares form, and action when an action
        /// type exists, first, because the init scripts and later setter calls refer to them. Then
        /// come the page's own init scripts, identity and config setters, URLs, help, request
        /// parameters, form.doInit, data binding, validation nodes, event handlers, close button
        /// and child parts. action.initialize() comes last, after the form is fully set up. Nothing
        /// is produced when there are no init scripts and no child parts.
        /// </summary>
        private void DoPrepareInitScript(StringBuilder script, bool isAsync)
        {
            if (initScripts.Count == 0 && pagePartIDs == null) return;
            string ident = GetIdent();
            script.Append(ident).Append("var form = Sys.Application.getForm(\"").Append(ID).Append("\", ").Append(isAsync ? "true" : "false").Append(");");
            ScriptAppendLine(script);
            if (actionId != null)
            {
                script.Append(ident).Append("var action = $createAction(\"").Append(actionTypeName).Append("\", \"").Append(actionId).Append("\", form);");
                ScriptAppendLine(script);
            }
            for (int i = 0; i < initScripts.Count; i++)
            {
                script.Append(ident).Append(initScripts[i]);
                ScriptAppendLine(script);
            }
            script.Append(ident).Append("if (form.set_internalId) { form.set_internalId(\"").Append(InternalID).Append("\"); }");
            ScriptAppendLine(script);
            // configId is sent only when non-zero, but configGUID is sent every time.
            if (ConfigID != 0)
            {
                script.Append(ident).Append("form.set_configId(").Append(ConfigID).Append(");");
            }
            script.Append(ident).Append("form.set_configGUID('").Append(ConfigGUID).Append("');");
            if (!allowResize) script.Append(ident).Append("form.set_allowResize(false);");
            if (minWidth > 0) script.Append(ident).Append("form.set_minWidth(").Append(minWidth).Append(");");
            if (minHeight > 0) script.Append(ident).Append("form.set_minHeight(").Append(minHeight).Append(");");
            script.Append(ident).Append("form.set_rootUrl(\"").Append(WebUtils.AppRootPath + context.PageInfo.RootPath).Append("\");");
            ScriptAppendLine(script);
            script.Append(ident).Append("form.set_baseUrl(\"").Append(context.PageInfo.BaseUrl).Append("\");");
            ScriptAppendLine(script);
            script.Append(ident).Append("form.set_resourcePath(\"").Append(GetWebResourceBasePath()).Append("\");");
            ScriptAppendLine(script);
            if (Settings.HelpManager != null)
            {
                HelpInfo help = Settings.HelpManager.GetHelpInfo(InternalID);
                if (help != null)
                {
                    script.Append(ident).Append("form.set_helpInfo(").Append(Serializer.Serialize(help.ToObject())).Append(");");
                    ScriptAppendLine(script);
                }
            }
            if (isAsync)
            {
                script.Append(ident).Append("form.set_scriptPath(\"").Append(context.PageInfo.ScriptPath).Append("\");");
                ScriptAppendLine(script);
            }
            // Loads the stored form configuration by ConfigGUID; a null result sends nothing.
            if (HasConfigData)
            {
                IHashObject data;
                data = FormConfig.LoadData(ConfigGUID);
                if (data != null)
                {
                    script.Append(ident).Append("form.set_configData(").Append(Serializer.Serialize(data)).Append(");");
                }
            }
            if (context.Request != null)
            {
                NameValueCollection queryValues = context.Request.QueryString;
                // Query string values take priority, and the posted form is used only when the
                // query string is empty. Empty keys are skipped, and a key given more than once
                // arrives as its values joined by commas, as NameValueCollection does.
                if (queryValues.Count == 0) queryValues = context.Request.Form;
                if (queryValues.Count > 0)
                {
                    Dictionary<string, object> url = new Dictionary<string, object>();
                    foreach (string key in queryValues.Keys)
                    {
                        if (!string.IsNullOrEmpty(key))
                        {
                            url.Add(key, queryValues[key]);
                        }
                    }
                    script.Append(ident).Append("form.set_params(").Append(Serializer.Serialize(url)).Append(");");
                    ScriptAppendLine(script);
                }
            }
            // doInit gets the static instance of the controller's web service class when the page
            // has one; otherwise the null appends nothing, giving form.doInit();.
            script.Append(ident).Append("form.doInit(").Append(context.PageInfo.HasWebService ? context.PageInfo.ControllerName + "._staticInstance" : null).Append(");");
            ScriptAppendLine(script);
            if (dataSource != null)
            {
                // The data source's type is registered under the empty name, so its rules are
                // rendered below with an empty node name.
                validationTypes.Add(String.Empty, dataSource.GetType());
                // The JSON goes inside a single-quoted script string, so backslashes are doubled
                // to keep JSON escapes intact when that string is read.
                script.Append(ident).Append("form.dataBind(").Append("'").Append(Serializer.Serialize(dataSource).Replace("\\", "\\\\")).Append("');");
                ScriptAppendLine(script);
            }
            string validationScript;
            foreach (KeyValuePair<string, Type> item in validationTypes)
            {
                if (ValidationManager.RenderScript(item.Value, out validationScript, serializer))
                {
                    DoAppendValidationScript(script, ident, true, item.Key, validationScript);
                }
            }
            string key2;
            object value;
            // Context rules holding a Type are set on the node named by the control's client ID.
            // Any other value is a ValidationRule, added under its key, or set when the key is
            // empty.
            foreach (KeyValuePair<string, object> item in context.ValidationRules)
            {
                key2 = item.Key;
                value = item.Value;
                if (typeof(Type).IsInstanceOfType(value))
                {
                    if (ValidationManager.RenderScript((Type)value, out validationScript, serializer))
                    {
                        DoAppendValidationScript(script, ident, true, GetControlClientID(key2), validationScript);
                    }
                }
                else
                {
                    if (ValidationManager.RenderScriptFromRule(key2, (ValidationRule)value, out validationScript, serializer))
                    {
                        DoAppendValidationScript(script, ident, String.IsNullOrEmpty(key2), key2, validationScript);
                    }
                }
            }
            // Each handler is added only when set, after conversion by GetScriptEvent.
            AddFormEvent(script, ident, "active", onActive);
            AddFormEvent(script, ident, "deactive", onDeactive);
            AddFormEvent(script, ident, "close", onClose);
            AddFormEvent(script, ident, "change", onChange);
            AddFormEvent(script, ident, "loaded", onLoaded);
            AddFormEvent(script, ident, "resize", onResize);
            if (!String.IsNullOrEmpty(closeButton))
            {
                script.Append(ident).Append("form.set_closeButton(").Append(Serializer.Serialize(closeButton)).Append(");");
                ScriptAppendLine(script);
            }
            // Lets the client form know which page parts were rendered into it.
            if (pagePartIDs != null)
            {
                script.Append(ident).Append("form._addChilds(").Append(Serializer.Serialize(pagePartIDs)).Append(");");
                ScriptAppendLine(script);
            }
            if (actionId != null)
            {
                script.Append(ident).Append("action.initialize();");
                ScriptAppendLine(script);
            }
        }
        

        /// <summary>
        /// Example: OnActive "activate" with an action gives
        /// form.add_active($createDelegate($k3$__action,"activate"), true);.
        /// </summary>
        private void AddFormEvent(StringBuilder script, string ident, string name, string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                script.Append(ident).Append("form.add_" + name + "(").Append(GetScriptEvent(value)).Append(", true);");
                ScriptAppendLine(script);
            }
        }

        /// <summary>
        /// The page's own web-resource base URL, obtained by asking PageInfo for a null path.
        /// </summary>
        private string GetWebResourceBasePath()
        {
            return GetWebResourceUrl(null);
        }

        /// <summary>
        /// Assembles the whole page script: raw script blocks first, then, when there are own or
        /// page-part init scripts, a Sys.Application init function named $&lt;ID&gt;$__init that
        /// holds the page-part scripts followed by this page's form setup. For full pages it first
        /// declares global resource and skin variables and initializes client settings; inside the
        /// function it sets the script path, focuses the active control and may open the SQL
        /// monitor. rootPath, skinName and skinPath are read only when isAsync is false.
        /// </summary>
        private string DoPrepareScript(bool isAsync, string rootPath, string skinName, string skinPath = "")
        {
            StringBuilder script = new StringBuilder();
            DoPrepareGspxScriptBlock(script);
            if (initScripts.Count > 0 || pagePartInitScripts != null)
            {
                if (!isAsync)
                {
                    if (GalbeniaWebSection.ApplicationSettings.IsWebUnitAssembly)
                    {
                        script.Append("var __testing = true;");
                        ScriptAppendLine(script);
                    }
                    script.Append("var __galbeniaResourceURI = \"").Append(rootPath).Append("\";");
                    ScriptAppendLine(script);
                    script.Append("var __webResourceURI = \"").Append(GetWebResourceBasePath()).Append("\";");
                    ScriptAppendLine(script);
                    script.Append("var __skinBaseURI = \"").Append(rootPath).Append("skins/\";");
                    ScriptAppendLine(script);
                    script.Append("var __skinName = \"").Append(skinName).Append("\";");
                    ScriptAppendLine(script);
                    script.Append("var __skinPath = \"").Append(skinPath).Append("\";");
                    ScriptAppendLine(script);
                    script.Append("var __rootURI = \"").Append(WebUtils.AppRootPath).Append("\";");
                    ScriptAppendLine(script);
                    script.Append("var __isStandard = ").Append(context.Browser.IsStandard ? 1 : 0).Append(";");
                    ScriptAppendLine(script);
                    DoPrepareClientSettings(script);
                }
                script.Append("Sys.Application.add_init(function $").Append(ID).Append("$__init() {");
                ScriptAppendLine(script);
                string ident = GetIdent();
                if (!isAsync)
                {
                    script.Append(ident).Append("Sys.Application.set_scriptPath(\"").Append(context.PageInfo.ScriptPath).Append("\");");
                    ScriptAppendLine(script);
                    ScriptAppendLine(script);
                }
                script.Append(pagePartInitScripts);
                DoPrepareInitScript(script, isAsync);
                if (!isAsync)
                {
                    ScriptAppendLine(script);
                    // Focus is requested only on a page without parts; with no active control the
                    // call gets no argument.
                    if (pagePartInitScripts == null)
                    {
                        script.Append(ident).Append("form.focusActiveControl(");
                        if (!string.IsNullOrEmpty(activeControl))
                        {
                            script.Append('"').Append(activeControl).Append('"');
                        }
                        script.Append(");");
                        ScriptAppendLine(script);
                    }
                    // The SQL monitor window opens once per session; the session flag set here
                    // stops it from opening on later pages.
                    if (InternalUtils.IsDebuggingSql(context.HttpContext))
                    {
                        HttpSessionState session = context.HttpContext.Session;
                        if (session["__HasSqlMonitor"] == null)
                        {
                            session["__HasSqlMonitor"] = true;
                            script.Append(ident).AppendFormat("window.open('{0}_Sys/Admin/SqlMonitor.gspx', '__SqlMonitor');", WebUtils.AppRootPath);
                            ScriptAppendLine(script);
                            script.Append(ident).Append("window.focus();");
                            ScriptAppendLine(script);
                        }
                    }
                }
                script.Append("});");
                ScriptAppendLine(script);
            }
            return script.ToString();
        }

        /// <summary>
        /// Serializes the client settings into Sys.Application.initialize, adding ReportConfig to
        /// the result of Clone rather than to Settings.ClientSettings itself.
        /// </summary>
        private void DoPrepareClientSettings(StringBuilder script)
        {
            IHashObject settings = Settings.ClientSettings.Clone();
            ReportInit(settings);
            script.Append("Sys.Application.initialize(").Append(Serializer.Serialize(settings)).Append(");");
            ScriptAppendLine(script);
        }

        /// <summary>
        /// Adds a ReportConfig filled for the current session when a report initializer is
        /// configured; otherwise the settings are left as they are.
        /// </summary>
        private void ReportInit(IHashObject clientSettings)
        {
            IReportConfigInit init = Settings.ReportConfig;
            if (init == null) return;
            ReportConfig config = new ReportConfig();
            init.Init(context.Session, config);
            clientSettings["ReportConfig"] = config;
        }

        /// <summary>
        /// isSet picks setValidationNode over addValidationNode, e.g. name "age" gives
        /// form.setValidationNode("age", &lt;script&gt;);.
        /// </summary>
        private void DoAppendValidationScript(StringBuilder script, string ident, bool isSet, string name, string validationScript)
        {
            script.Append(ident).Append("form.").Append(isSet ? "set" : "add").Append("ValidationNode(\"").Append(name).Append("\", ").Append(validationScript).Append(");");
            ScriptAppendLine(script);
        }

        /// <summary>
        /// The URL doubles as its key, so registering the same URL twice emits one link.
        /// </summary>
        public void RegisterCssLink(string url)
        {
            RegisterCssLink(url, url);
        }

        public void RegisterCssLink(string key, string url)
        {
            cssLinks[key] = url;
        }

        /// <summary>
        /// The src doubles as its key, so the same script URL is included once.
        /// </summary>
        public void RegisterScriptInclude(string src)
        {
            RegisterScriptInclude(src, src);
        }

        public void RegisterScriptInclude(string key, string src)
        {
            scriptIncludes[key] = src;
        }

        /// <summary>
        /// Keyed by src, so each script appears once; in a full page these follow all ordinary
        /// includes.
        /// </summary>
        public void RegisterAfterScriptInclude(string src)
        {
            afterScriptIncludes[src] = src;
        }

        /// <summary>
        /// Includes &lt;AppRootPath&gt;&lt;assembly&gt;/&lt;type&gt;.ajax/js, e.g. assembly "App"
        /// and type "Svc" give &lt;AppRootPath&gt;App/Svc.ajax/js.
        /// </summary>
        public void RegiserWebServiceScriptInclude(string assemblyName, string typeName)
        {
            RegisterScriptInclude(WebUtils.AppRootPath + assemblyName + '/' + typeName + ".ajax/js");
        }

        /// <summary>
        /// Core framework scripts are registered before the body renders, so they come first in the
        /// include order; the last three depend on GspxResolveCache.
        /// </summary>
        private void RegisterGalbeniaScripts()
        {
            RegisterGalbeniaScriptResourceInclude("js/galbenia.js");
            RegisterGalbeniaScriptResourceInclude("js/controls.js");
            RegisterGalbeniaScriptResourceInclude("js/galbeniaEx.js");
            if (Settings.GspxResolveCache)
            {
                RegisterGalbeniaScriptResourceInclude("js/grid.js");
                RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");
                RegisterGalbeniaScriptResourceInclude("js/content.js");
            }
        }

        /// <summary>
        /// Registers scripts the page needs beyond the framework: the controller's web-method
        /// script under key "__&lt;ID&gt;" with a version tag, each action script path (mapped
        /// through PathMap when possible) and, only when action scripts exist, the paths named by
        /// the TestJs query parameter from the root assembly. It runs on every render path; keyed
        /// registration stops repeated calls from adding duplicates.
        /// </summary>
        private void CheckRegisterOtherScriptInclude()
        {
            if (context.PageInfo.HasController && context.PageInfo.HasWebService)
            {
                RegisterScriptInclude("__" + ID, context.PageInfo.WebMethodBasePath + "/js?v=" + ResourceHandler.GetAssemblyVersionTag(context.PageInfo.AssemblyName));
            }
            if (actionScriptPaths != null)
            {
                string path;
                string newPath;
                string assemblyName;
                foreach (string item in actionScriptPaths)
                {
                    path = item;
                    if (!ParseActionScriptPath(path, out newPath, out assemblyName))
                    {
                        RegisterScriptResourceInclude(item);
                    }
                    else
                    {
                        RegisterScriptResourceInclude(assemblyName, newPath);
                    }
                }
                if (context.Request != null)
                {
                    string testJs = context.Request.QueryString["TestJs"];
                    if (!String.IsNullOrEmpty(testJs))
                    {
                        string[] js = ParseTestJs(testJs);
                        if (js != null)
                        {
                            foreach (string item in js)
                            {
                                RegisterScriptResourceInclude(PageInfo.RootAssemblyName, item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a leading alias through PathMap, e.g. "ui/js/edit.js" with alias "ui" mapped to
        /// "App.UI" gives assembly "App.UI", path "js/edit.js" and true. A path with no slash after
        /// its first character, an unmapped alias or a missing PathMap gives false and leaves
        /// newPath equal to the input.
        /// </summary>
        internal static bool ParseActionScriptPath(string path, out string newPath, out string assemblyName)
        {
            newPath = path;
            assemblyName = null;
            Hashtable pathMap = GalbeniaWebSection.ApplicationSettings.PathMap;
            if (pathMap != null)
            {
                int index = path.IndexOf('/');
                if (index > 0)
                {
                    string alias = newPath.Substring(0, index);
                    assemblyName = (string)pathMap[alias];
                    if (!string.IsNullOrEmpty(assemblyName))
                    {
                        newPath = newPath.Substring(index + 1);
                        return true;
                    }
                }
            }
            return false;
        }

        public string GetWebResourceUrl(string path)
        {
            return context.PageInfo.GetWebResourceUrl(path);
        }

        public string GetGalbeniaWebResourceUrl(string path)
        {
            return GalbeniaWebResourceRootPath + path;
        }

        /// <summary>
        /// Uses the current skin, e.g. path "img/a.gif" with skin "blue" gives
        /// &lt;root&gt;skins/blue/img/a.gif.
        /// </summary>
        public string GetSkinResourceUrl(string path)
        {
            return GetGalbeniaWebResourceUrl(SkinBasePath + path);
        }

        /// <summary>
        /// A null skinName falls back to the current skin's base path.
        /// </summary>
        internal string GetSkinResourceUrl(string skinName, string path)
        {
            return GetGalbeniaWebResourceUrl((skinName != null ? GetSkinBasePath(skinName) : SkinBasePath) + path);
        }

        /// <summary>
        /// The resolved URL serves as its own key.
        /// </summary>
        public void RegisterScriptResourceInclude(string path)
        {
            RegisterScriptInclude(context.PageInfo.GetScriptResourceUrl(path));
        }

        public void RegisterScriptResourceInclude(string assemblyName, string path)
        {
            RegisterScriptResourceInclude(assemblyName, path, true);
        }

        /// <summary>
        /// useVersionTag is passed to PageInfo when it builds the URL.
        /// </summary>
        public void RegisterScriptResourceInclude(string assemblyName, string path, bool useVersionTag)
        {
            RegisterScriptInclude(context.PageInfo.GetAssemblyScriptResourceUrl(assemblyName, path, useVersionTag));
        }

        /// <summary>
        /// In a web context the script is an assembly resource of Galbenia.Web with a version tag;
        /// otherwise the path is used under the root path, which is empty there.
        /// </summary>
        internal void RegisterGalbeniaScriptResourceInclude(string path)
        {
            if (context.IsWeb)
            {
                RegisterScriptResourceInclude("Galbenia.Web", path, true);
            }
            else
            {
                RegisterScriptInclude(GalbeniaScriptResourceRootPath + path);
            }
        }

        /// <summary>
        /// Style blocks keep their order and are not deduplicated.
        /// </summary>
        internal void AddStyleBlock(string style)
        {
            if (styleBlocks == null)
            {
                styleBlocks = new List<string>();
            }
            styleBlocks.Add(style);
        }

        internal void AddScriptBlock(string script)
        {
            if (scriptBlocks == null)
            {
                scriptBlocks = new List<string>();
            }
            scriptBlocks.Add(script);
        }

        public void AddInitScript(string script)
        {
            initScripts.Add(script);
        }

        /// <summary>
        /// Appends to the collected part scripts; the first call starts from null, which string
        /// concatenation treats as empty.
        /// </summary>
        internal void AddPagePartInitScript(string script)
        {
            pagePartInitScripts += script;
        }

        private void AddPagePart(string id)
        {
            if (pagePartIDs == null)
            {
                pagePartIDs = new List<string>();
            }
            pagePartIDs.Add(id);
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }

        internal CssStyleCollection Style
        {
            get
            {
                return style;
            }
        }

        public string Margin
        {
            get
            {
                return style.Margin;
            }
            set
            {
                style.Margin = value;
            }
        }

        public bool FullWindow
        {
            get
            {
                return fullWindow;
            }
            set
            {
                fullWindow = value;
            }
        }

        /// <summary>
        /// Sent to the client only when false.
        /// </summary>
        public bool AllowResize
        {
            get
            {
                return allowResize;
            }
            set
            {
                allowResize = value;
            }
        }
        
        /// <summary>
        /// Sent to the client only when above zero; MinHeight follows the same rule.
        /// </summary>
        public int MinWidth
        {
            get
            {
                return minWidth;
            }
            set
            {
                minWidth = value;
            }
        }

        public int MinHeight
        {
            get
            {
                return minHeight;
            }
            set
            {
                minHeight = value;
            }
        }

        public string CssStyle
        {
            get
            {
                return style.AdditionalValue;
            }
            set
            {
                style.AdditionalValue = value;
            }
        }

        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
            }
        }

        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                // A DataTable is reduced to its first row and a DataRow is converted, so
                // DataSource reads back the converted object rather than the value assigned.
                if (value is DataTable)
                {
                    dataSource = DbHelper.DataTableFirstRowToObject((DataTable)value);
                }
                else if (value is DataRow)
                {
                    dataSource = DbHelper.DataRowToObject((DataRow)value);
                }
                else
                {
                    dataSource = value;
                }
            }
        }

        /// <summary>
        /// Read by InitActionType at the start of DoTag, so it must be set before rendering.
        /// </summary>
        public string ActionType
        {
            get
            {
                return actionType;
            }
            set
            {
                actionType = value;
            }
        }

        /// <summary>
        /// Like the other On* properties, holds a handler name or inline handler that becomes a
        /// form.add_ call when non-empty.
        /// </summary>
        public string OnLoaded
        {
            get
            {
                return onLoaded;
            }
            set
            {
                onLoaded = value;
            }
        }

        public string OnResize
        {
            get
            {
                return onResize;
            }
            set
            {
                onResize = value;
            }
        }

        public string OnClose
        {
            get
            {
                return onClose;
            }
            set
            {
                onClose = value;
            }
        }

        public string OnActive
        {
            get
            {
                return onActive;
            }
            set
            {
                onActive = value;
            }
        }

        public string OnDeactive
        {
            get
            {
                return onDeactive;
            }
            set
            {
                onDeactive = value;
            }
        }

        /// <summary>
        /// Serialized as a JSON string into form.set_closeButton.
        /// </summary>
        public string CloseButton
        {
            get
            {
                return closeButton;
            }
            set
            {
                closeButton = value;
            }
        }

        public string OnChange
        {
            get
            {
                return onChange;
            }
            set
            {
                onChange = value;
            }
        }

        /// <summary>
        /// Sent in delta replies only when not Left.
        /// </summary>
        public HAlign HAlign
        {
            get
            {
                return hAlign;
            }
            set
            {
                hAlign = value;
            }
        }

        /// <summary>
        /// Top uses a div wrapper in delta replies; any other value uses a full-height table.
        /// </summary>
        public VAlign VAlign
        {
            get
            {
                return vAlign;
            }
            set
            {
                vAlign = value;
            }
        }

        public string ActiveControl
        {
            get
            {
                return activeControl;
            }
            set
            {
                activeControl = value;
            }
        }

        /// <summary>
        /// Created on first read; each entry becomes a name meta in the head.
        /// </summary>
        internal NameValueCollection Metas
        {
            get
            {
                if (metas == null)
                {
                    metas = new NameValueCollection();
                }
                return metas;
            }
        }

        public JavaScriptSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = JavaScriptSerializer.CreateInstance();
                }
                return serializer;
            }
        }

        /// <summary>
        /// Computed once and cached: the hash of the controller name plus the request-parameter
        /// postfix, so the same page with different parameters gets a different ID, e.g. "Edit"
        /// with "?id=5" hashes "Edit?id=5". Outside a web context it is "test".
        /// </summary>
        public string ID
        {
            get
            {
                if (id == null)
                {
                    string postfix = GetPostfix();
                    id = GetPageID(context.PageInfo.GspxControllerName + postfix);
                }
                return id;
            }
        }

        /// <summary>
        /// Part of ConfigGUID and sent as form.set_configId when non-zero.
        /// </summary>
        public int ConfigID
        {
            get { return configID; }
            set { configID = value; }
        }

        /// <summary>
        /// Built on first read as "&lt;InternalID&gt;_&lt;ConfigID&gt;", e.g. "a1b2_7", and kept; a
        /// ConfigID set after that first read no longer changes it.
        /// </summary>
        internal string ConfigGUID
        {
            get
            {
                if (configGUID != null)
                {
                    return configGUID;
                }
                else
                {
                    configGUID = String.Format("{0}_{1}", InternalID, ConfigID);
                    return configGUID;
                }
            }
        }

        /// <summary>
        /// Cached once set. With a configured id creator, the controller is asked when present and
        /// the creator directly otherwise. An empty or missing result falls back to the hash of the
        /// controller name without the postfix, which is the same for every parameter set.
        /// </summary>
        internal string InternalID
        {
            get
            {  
                if (internalId != null)
                {
                    return internalId;
                }
                else
                {

                    Controller controller = Context.PageInfo.Controller;
                    if (controller != null && Settings.IConfigIdCreator != null)
                    {
                        internalId = controller.InitConfigId(context.PageInfo.GspxControllerName, GetPostfix());
                    }
                    else if (Settings.IConfigIdCreator != null)
                    {
                        internalId = Settings.IConfigIdCreator.GetId(context.PageInfo.GspxControllerName, GetPostfix());
                    }
                    if (String.IsNullOrEmpty(internalId))
                    {
                        internalId = GetPageID(context.PageInfo.GspxControllerName);
                    }
                    return internalId;
                }
            }
        }

        /// <summary>
        /// Builds "?" plus the request parameters, taken from context.RequestParams when present,
        /// or else the query string text followed by the form text, e.g. a=1 in the query gives
        /// "?a=1". Returns null without a request; an empty result is not cached.
        /// </summary>
        private string GetPostfix()
        {
            if (!string.IsNullOrEmpty(_postfix))
            {
                return _postfix;
            }
            if (context.Request == null)
            {
                return null;
            }
            IDictionary<string, object> requestParams = context.RequestParams;
            if (requestParams != null)
            {
                _postfix = InternalUtils.DictionaryToQueryString(requestParams);
            }
            else
            {
                _postfix = context.Request.QueryString.ToString() + context.Request.Form.ToString();
            }
            if (!String.IsNullOrEmpty(_postfix))
            {
                _postfix = '?' + _postfix;
            }
            return _postfix;
        }

        /// <summary>
        /// Gives "test" outside a web context, so IDs are fixed in non-web runs.
        /// </summary>
        private string GetPageID(string str)
        {
            return context.IsWeb ? StringUtils.GetHashCode(str) : "test";
        }

        /// <summary>
        /// Exposed so controls can add types whose validation rules DoPrepareInitScript renders.
        /// </summary>
        internal Dictionary<string, Type> ValidationTypes
        {
            get
            {
                return validationTypes;
            }
        }

        /// <summary>
        /// Registers a control under its ID. An invalid ID or one already taken throws
        /// ScriptException, which names the first control by its source location or, without one,
        /// by its type name.
        /// </summary>
        protected internal void AddControl(string id, ScriptControl control)
        {
            ValidateID(id);
            ScriptControl existsControl = (ScriptControl)controls[id];
            if (existsControl != null)
            {
                throw new ScriptException(String.Format("ID“{0}”已经被“{1}”使用", id, existsControl.Location != null ? existsControl.Location.ElementInfo : existsControl.GetType().Name));
            }
            controls[id] = control;
        }

        /// <summary>
        /// The first character must be an ASCII letter, an underscore or in the fixed range of
        /// IsValidIDFirstChar; later characters may also be ASCII digits. E.g. "_a1" passes, "1a"
        /// and "a-b" throw ScriptException, and null or empty throws ArgumentNullException.
        /// </summary>
        private static void ValidateID(string id)
        {
            if (String.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");
            for (int i = 0; i < id.Length; i++)
            {
                char ch = id[i];
                bool ok = i == 0 ? IsValidIDFirstChar(ch) : IsValidIDChar(ch);
                if (!ok)
                {
                    throw new ScriptException(String.Format("ID“{0}”中不能包含字符“{1}”", id, ch));
                }
            }
        }

        /// <summary>
        /// Letters are ASCII only; the extra accepted span is the fixed code-point range written
        /// here.
        /// </summary>
        private static bool IsValidIDFirstChar(char ch)
        {
            return
                (ch >= 'a' && ch <= 'z')
                || (ch == '_')
                || (ch >= 'A' && ch <= 'Z')
                || (ch >= '\u554a' && ch <= '\u5ea7')
                ;
        }

        private static bool IsValidIDChar(char ch)
        {
            return IsValidIDFirstChar(ch) || (ch >= '0' && ch <= '9');
        }

        #endregion

        #region 静态成员

        /// <summary>
        /// Application root plus "_Sys/UI/".
        /// </summary>
        public static string SysUIRootPath
        {
            get
            {
                return WebUtils.AppRootPath + "_Sys/UI/";
            }
        }
        #endregion
    }
}
