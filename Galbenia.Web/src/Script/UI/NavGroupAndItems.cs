/*
 * Builds a navigation bar from tags: each NavGroup registers with its nearest ITagWithNavGroups
 * ancestor, and each NavBarItem with its nearest ITagWithNavItems ancestor. Both registrations
 * happen in DoTag. A control's position in that collection (Index) generates its ID, such as
 * "nav1_group2" for a group or "nav1_group2_item0" for an item, and that ID is also the client
 * script variable name. A group renders a header row with its text and an expand/collapse icon,
 * then a body row holding its items. A collapsed body is rendered but moved off screen.
 * SmallNavItem and LargeNavItem differ only in how the icon and text are laid out.
 */
using System;
using System.Web.UI;

namespace Galbenia.Web.Script.UI
{
    [ChildType(typeof(NavBarItem), TypeName = "NavBarItem")]
    public class NavGroup : ScriptControl, ITagWithNavItems
    {
        private string text;
        private string groupName;

        private ITagWithNavGroups GetParentTag()
        {
            // Uses the nearest matching ancestor, not only the direct parent; having none is an
            // error.
            Tag tag = (Tag)FindAncestorWithType(typeof(ITagWithNavGroups));
            if (tag == null)
            {
                throw new ScriptTagException("This tag must be enclosed inside a ITagWithNavItems tag");
            }

            return (ITagWithNavGroups)tag;
        }

        public override void DoTag(HtmlTextWriter writer)
        {
            // Text is required; an empty string passes, and only null fails.
            if (text == null)
            {
                throw new MissingAttributeException("Text");
            }

            ITagWithNavGroups parentTag = GetParentTag();

            // The group is added before base.DoTag so that Index, and the ID built from it, can
            // find it; before the Add, IndexOf returns -1.
            parentTag.Items.Add(this);

            base.DoTag(writer);
        }

        protected override string GetScriptTypeName()
        {
            return "NavBarGroup";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginTable();
            writer.WriteIdAttribute(ClientID);
            writer.WriteWidthAttribute("100%");
            writer.WriteTableAttribute();

            RenderNavGroupHeader(writer);
            RenderNavGroupContent(writer);

            writer.WriteEndTag();
        }

        private void RenderNavGroupHeader(HtmlTextWriter writer)
        {
            writer.WriteBeginTr();

            writer.WriteBeginTd();
            writer.WriteClassAttribute("NBGroupHeader");
            {
                writer.WriteBeginTable();
                writer.WriteWidthAttribute("100%");
                writer.WriteTableAttribute();

                writer.WriteBeginTr();

                writer.WriteBeginTd();
                writer.WriteWidthAttribute("100%");
                writer.WriteStyleAttribute("padding-top:2px");
                writer.WriteText(text);
                writer.WriteEndInlineTag();

                writer.WriteBeginTd();
                writer.WriteBeginDiv();
                writer.WriteIdAttribute(ClientID + "_icon");
                // The icon class depends on Expanded: an expanded group shows the collapse image
                // and a collapsed group shows the expand image.
                writer.WriteClassAttribute("NBGroupHeaderImg " + (expanded ? "NBGroupHeaderImgCollapse" : "NBGroupHeaderImgExpand"));
                writer.WriteEndInlineTag();

                writer.WriteEndTag();
                writer.WriteEndTag();
                writer.WriteEndTag();
            }
            writer.WriteEndTag();

            writer.WriteEndTag();
        }

        /// <summary>
        /// Overridable body. The default wraps nested items in a full-width table, and
        /// CustomNavGroup replaces it with a div.
        /// </summary>
        protected virtual void DoRenderNavGroupContent(HtmlTextWriter writer)
        {
            writer.WriteBeginTable();
            writer.WriteWidthAttribute("100%");
            writer.WriteTableAttribute(0, 1, 0);
            {
                InvokeBody(writer);
            }
            writer.WriteEndTag();
        }

        private void RenderNavGroupContent(HtmlTextWriter writer)
        {
            writer.WriteBeginTr();

            writer.WriteBeginTd();
            writer.WriteAlignAttribute(align);
            writer.WriteClassAttribute("NBGroupBody");

            writer.WriteBeginDiv();
            // A collapsed body is still rendered in full, but it is placed at -10000,-10000 with
            // absolute positioning.
            if (!expanded)
            {
                CssStyleCollection cssStyle = new CssStyleCollection();
                cssStyle.Position = "absolute";
                cssStyle.Left = -10000;
                cssStyle.Top = -10000;
                writer.WriteStyleAttribute(cssStyle.Value);
            }

            DoRenderNavGroupContent(writer);

            writer.WriteEndTag();
            writer.WriteEndTag();

            writer.WriteEndTag();
        }

        protected override void InitScript()
        {
            AddScriptProperty("groupName", groupName);
        }

        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            string varName = ID;
            // The ID serves as both the client variable name and the registered object name.
            RegisterInitScript(varName, varName);
        }

        protected override string GetID()
        {
            // An explicit ID wins. Otherwise the ID is built from the parent NavBar's ID and this
            // group's position. Example: NavBar "nav1" with this as the third group gives
            // "nav1_group2".
            string idStr = InternalID;
            if (string.IsNullOrEmpty(idStr))
            {
                NavBar navBar = parent as NavBar;
                idStr = navBar.ID + "_group" + Index;
            }

            return idStr;
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public NavItemCollection Items
        {
            get { return items; }
        }

        internal int Index
        {
            get
            {
                // Zero-based position in the parent's group list, or -1 if the group has not been
                // added yet.
                NavGroupCollection groups = GetParentTag().Items;
                return groups.IndexOf(this);
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; }
        }

        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        public HAlign Align
        {
            get { return align; }
            set { align = value; }
        }

        private HAlign align = HAlign.Center;
        /// <summary>
        /// Groups are expanded unless set otherwise, and the body is centered by default.
        /// </summary>
        private bool expanded = true;
        private NavItemCollection items = new NavItemCollection();
    }

    [ChildType(TypeName = "Control")]
    public class CustomNavGroup : NavGroup
    {
        /// <summary>
        /// Nested content goes into a div with class "CustomNavGroup" instead of the default table.
        /// </summary>
        protected override void DoRenderNavGroupContent(HtmlTextWriter writer)
        {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute("CustomNavGroup");
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }

    public abstract class NavBarItem : ScriptControl
    {
        private NavGroup parentNavGroup;

        private ITagWithNavItems GetParentTag()
        {
            Tag tag = (Tag)FindAncestorWithType(typeof(ITagWithNavItems));
            if (tag == null)
            {
                throw new ScriptTagException("This tag must be enclosed inside a ITagWithNavItems tag");
            }

            return (ITagWithNavItems)tag;
        }

        protected abstract void RenderNavItem(HtmlTextWriter writer);

        /// <summary>
        /// Same order as NavGroup.DoTag: Text is validated, then the item is added to its parent's
        /// collection before base.DoTag so that Index is valid.
        /// </summary>
        public override void DoTag(HtmlTextWriter writer)
        {
            if (text == null)
            {
                throw new MissingAttributeException("Text");
            }

            ITagWithNavItems parentTag = GetParentTag();

            parentTag.Items.Add(this);

            base.DoTag(writer);
        }

        protected override string GetScriptTypeName()
        {
            return "NavBarItem";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderNavItem(writer);
        }

        protected override void InitScript()
        {
            // These are the client object's properties; onClick becomes its click event.
            AddScriptProperty("showPage", showPage);
            AddScriptProperty("navigateUrl", navigateUrl);
            AddScriptProperty("param", param);
            AddScriptEvent("click", onClick);
        }

        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            string varName = ID;
            RegisterInitScript(varName, varName);
        }

        private object param;
        public object Param
        {
            get { return param; }
            set { param = value; }
        }

        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        private string icon;
        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        private string showPage;
        public string ShowPage
        {
            get { return showPage; }
            set { showPage = value; }
        }

        private string navigateUrl;
        public string NavigateUrl
        {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }

        protected override string GetID()
        {
            // The base ID is replaced. The result is always the parent group's ID, "_item" and
            // Index, for example "nav1_group0_item3".
            string idStr = base.GetID();

            if (parentNavGroup == null)
            {
                // The enclosing NavGroup is looked up once and cached; Index then reads this
                // cached group's Items.
                parentNavGroup = FindAncestorWithType(typeof(NavGroup)) as NavGroup;
            }
            idStr = parentNavGroup.ID + "_item" + Index;

            return idStr;
        }

        private string onClick;
        public string OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        internal int Index
        {
            get
            {
                // Before the group is cached, the nearest ITagWithNavItems ancestor's list is used
                // instead.
                NavItemCollection items = (parentNavGroup != null) ? parentNavGroup.Items : GetParentTag().Items;
                return items.IndexOf(this);
            }
        }
    }

    public class SmallNavItem : NavBarItem
    {
        protected override void RenderNavItem(HtmlTextWriter writer)
        {
            // The row carries the item's ClientID so the client script can find it.
            writer.WriteBeginTr();

            writer.WriteIdAttribute(ClientID);

            writer.WriteBeginTd();
            writer.WriteWidthAttribute("100%");
            writer.WriteClassAttribute("SmallNavItem");
            {
                writer.WriteBeginImg();
                writer.WriteClassAttribute("SmallNavItemIcon");
                writer.WriteAlignAttribute("absmiddle");
                // Icon is resolved as a web resource, with the text on the same line after it.
                writer.WriteSrcAttribute(Page.GetWebResourceUrl(Icon));
                writer.WriteEndInlineTag(false);

                writer.WriteText(Text);

                writer.WriteEndInlineTag();
            }

            writer.WriteEndTag();
        }
    }

    public class LargeNavItem : NavBarItem
    {
        protected override void RenderNavItem(HtmlTextWriter writer)
        {
            writer.WriteBeginTr();

            writer.WriteIdAttribute(ClientID);

            writer.WriteBeginTd();
            writer.WriteWidthAttribute("100%");
            // Centered cell with the icon, a line break and then the text, so the text sits below
            // the icon.
            writer.WriteAlignAttribute("center");
            writer.WriteClassAttribute("LargeNavItem");
            {
                writer.WriteBeginImg();
                writer.WriteClassAttribute("LargeNavItemIcon");
                writer.WriteAlignAttribute("absmiddle");
                writer.WriteSrcAttribute(Page.GetWebResourceUrl(Icon));
                writer.WriteEndInlineTag(false);

                writer.WriteInlineBr();

                writer.WriteText(Text);

                writer.WriteEndInlineTag();
            }

            writer.WriteEndTag();
        }
    }
}
