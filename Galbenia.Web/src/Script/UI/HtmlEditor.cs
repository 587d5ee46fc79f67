/*
 * Renders a rich-text editor control: a div holding two toolbars followed by an iframe for the
 * editing area. Its settings are passed on as script properties. While the toolbars are built,
 * each tool item's RealName is mapped to its command name in commands, which InitScript hands over
 * together with guid, autoSave and the image options. The Show* flags decide at render time which
 * optional buttons are added, and Height sets the iframe height.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script.UI
{
    public class HtmlEditor : WebControlEx
    {
        /// <summary>
        /// cHtmlEditor serves as both the CSS class and the script type name; cSkinName is the skin
        /// given to every tool item.
        /// </summary>
        private const string cHtmlEditor = "HtmlEditor",
            cSkinName = "ui";
        private string guid;

        private bool autoSave;
        /// <summary>
        /// Maps each tool item's RealName to the command name it was created for, such as "paste".
        /// Dictionary.Add throws if two items share a RealName.
        /// </summary>
        private Dictionary<string, Object> commands = new Dictionary<string, Object>();

        private ToolBar toolBar;
        private bool showInsertFace;
        private bool showInsertImgButton;
        private bool showInsertTextArea;
        private bool showImgJustify;
        private bool imgAutoResize;
        private string imgHostUrl;

        /// <summary>
        /// All optional toolbar buttons start shown and images auto-resize; autoSave starts false
        /// and guid null.
        /// </summary>
        public HtmlEditor()
        {
            // 排版默认显示
            showImgJustify = true;
            showInsertFace = true;
            showInsertImgButton = true;
            showInsertTextArea = true;
            imgAutoResize = true;
        }

        protected override string GetCssClass()
        {
            return cHtmlEditor;
        }

        protected override string GetScriptTypeName()
        {
            return cHtmlEditor;
        }

        protected override void InitScript()
        {
            base.InitScript();

            AddScriptProperty("guid", GUID);
            AddScriptProperty("autoSave", AutoSave);
            AddScriptProperty("commands", commands);
            AddScriptProperty("imgAutoResize", imgAutoResize);
            AddScriptProperty("imgHostUrl", imgHostUrl);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);

            // Opens the wrapper div after the base markup. EndRender closes it with the second of
            // its two WriteEndTag calls.
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            // Runs the base EndRender first, then writes the toolbars and the iframe inside the
            // div opened in BeginRender.
            base.EndRender(writer);

            // 工具栏
            RenderToolBar(writer);
            // iframe
            writer.WriteBeginIFrame();

            writer.WriteIdAttribute(ClientID + "_iframe");
            writer.WriteClassAttribute("HtmlEditorBody");
            writer.WriteAttribute("frameborder", 0);
            // Width is always 100%. Height is the control's minus 50: Height 300 gives "250",
            // while 50 or less falls back to "100%".
            var style = new CssStyleCollection();
            var toHeight = 50;
            style.WidthWithUnit = CssLength.Percent100;
            style.HeightWithUnit = (Height > toHeight) ? (Height - toHeight).ToString() : CssLength.Percent100;
            writer.WriteStyleAttribute(style.Value);

            // The iframe has no content and is in EndTags, so it ends as "></iframe>". The next
            // call closes the wrapper div.
            writer.WriteEndTag();

            writer.WriteEndTag();
        }

        private void NewToolBar()
        {
            // Replaces the toolBar field, so items added afterwards go to the new bar.
            // RenderToolBar renders each bar before creating the next.
            toolBar = CreateControl<ToolBar>();

            // 不能改变序列;
            toolBar.ShowBottomLine = false;
            toolBar.ShowHandle = false;
        }

        private void RenderToolBar(HtmlTextWriter writer)
        {
            // Builds and renders two bars in turn. Passing true for beginGroup starts a new group
            // at that item. Optional buttons follow the Show* flags as they stand when this runs.
            NewToolBar();

            AddButton("paste", "粘贴");
            AddButton("cut", "剪切");
            AddButton("copy", "复制");
            AddImage("fontName", 70, true);
            AddImage("fontSize", 60, false);
            AddImage("paraFormat", 60, false);
            AddButton("orderedList", "编号列表", true);
            AddButton("unorderedList", "项目列表");
            AddButton("outdent", "减少缩进");
            AddButton("indent", "增加缩进");
            AddButton("insertHr", "插入横线", true);
            if (showInsertFace)
            {
                AddButton("insertFace", "插入表情");
            }
            AddButton("preview", "预览文章", true);

            toolBar.RenderTag(writer);

            NewToolBar();
            AddButton("undo", "撤消");
            AddButton("redo", "恢复");
            AddButton("bold", "粗体", true);
            AddButton("italic", "斜体");
            AddButton("underline", "下划线");
            AddButton("fontColor", "文字颜色");
            AddButton("bgColor", "背景颜色");
            AddButton("removeFormat", "清除格式");
            AddButton("justifyLeft", "左对齐", true);
            AddButton("justifyCenter", "居中对齐");
            AddButton("justifyRight", "右对齐");
            AddButton("justifyFull", "两端对齐");
            if (showInsertImgButton)
            {
                AddButton("insertImg", "插入图片", true);
            }
            AddButton("insertSwf", "插入视频");
            AddButton("insertLink", "插入链接");
            AddButton("insertTable", "插入表格");
            if (showInsertTextArea)
            {
                AddButton("insertTextArea", "插入文本框");
            }
            if (showImgJustify)
            {
                AddButton("imgJustify", "图片排版", true);
            }
            AddButton("togglePara", "文章排版");
            AddButton("screenShot", "屏幕截图", true);

            toolBar.RenderTag(writer);
        }

        public bool ShowInsertFace
        {
            get { return showInsertFace; }
            set { showInsertFace = value; }
        }
        public bool ShowInsertImgButton
        {
            get { return showInsertImgButton; }
            set { showInsertImgButton = value; }
        }
        public bool ShowInsertTextArea
        {
            get { return showInsertTextArea; }
            set { showInsertTextArea = value; }
        }

        public bool ShowImgJustify
        {
            get { return showImgJustify; }
            set { showImgJustify = value; }
        }

        private void AddButton(string name, string hint)
        {
            AddButton(name, hint, false);
        }

        private static string GetSkinImage(string name)
        {
            // "bold" yields "htmlEditor/editor/bold.gif".
            return "htmlEditor/editor/" + name + ".gif";
        }

        private void AddItem(ToolItem item, string name)
        {
            // Adds the item to the current bar and records its RealName against the command name
            // in commands.
            toolBar.AddItem(item);
            commands.Add(item.RealName, name);
        }

        private void AddButton(string name, string hint, bool beginGroup)
        {
            var btn = CreateControl<ToolButton>();
            btn.Name = name;
            btn.SkinName = cSkinName;
            btn.SkinIcon = GetSkinImage(name);
            btn.Hint = hint;
            btn.BeginGroup = beginGroup;

            AddItem(btn, name);
        }

        private void AddImage(string name, int width, bool beginGroup)
        {
            // Image items get a width (70 or 60 in RenderToolBar) but, unlike buttons, no hint.
            var img = CreateControl<ToolImage>();
            img.SkinName = cSkinName;
            img.SkinImage = GetSkinImage(name);
            img.Width = width;
            img.BeginGroup = beginGroup;

            AddItem(img, name);
        }

        private void AddSeperator()
        {
            ToolSeperator sep = CreateControl<ToolSeperator>();
            toolBar.AddItem(sep);
        }

        public string GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        public bool AutoSave
        {
            get { return autoSave; }
            set { autoSave = value; }
        }
        /// <summary>
        /// 图片自动调整大小
        /// </summary>
        public bool ImgAutoResize
        {
            get { return imgAutoResize; }
            set { imgAutoResize = value; }
        }
        /// <summary>
        /// 图片自动调整大小,图片存放路径
        /// </summary>
        public string ImgHostUrl
        {
            get { return imgHostUrl; }
            set { imgHostUrl = value; }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        public int Width
        {
            // Reads and writes the shared Style object.
            get { return Style.Width; }
            set { Style.Width = value; }
        }
        /// <summary>
        /// 高度
        /// </summary>
        public int Height
        {
            // Also drives the iframe height computed in EndRender.
            get { return Style.Height; }
            set { Style.Height = value; }
        }
    }
}
