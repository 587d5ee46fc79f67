/*
 * Menu tree model: each node carries display text, icon, click handler, navigation and action
 * settings, and a list of children. A root node is simply a node with fixed text. Constructors
 * chain, each adding one more value, so the four-argument form sets text, param, onClick and icon.
 */
using System;
using System.Drawing;

namespace Galbenia.Web.Script
{
    public class RootMenuNode : MenuNode
    {
        public RootMenuNode() : base("根")
        {
        }

    }

	public class MenuNode
    {
        public MenuNodeCollection ChildNodes
        {
            get { return childNodes; }
        }

        /// <summary>
        /// Appends without checking for duplicates or cycles; ChildNodes exposes the same list, so
        /// it can also be changed there directly.
        /// </summary>
        public void AddChild(MenuNode childNode)
        {
            childNodes.Add(childNode);
        }

        public MenuNode(string text)
        {
            this.text = text;
        }

        public MenuNode(string text, object param) : this(text)
        {
            this.param = param;
        }

        public MenuNode(string text, object param, string onClick) :
			this(text, param)
        {
            this.onClick = onClick;
        }

        public MenuNode(string text, string icon, object param, string onClick) :
			this(text, param, onClick)
        {
            this.icon = icon;
        }

        public String Text
        {
            get { return text; }
            set { text = value; }
        }

        public String Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        public string ShowPage
        {
            get { return showPage; }
            set { showPage = value; }
        }
        public String NavigateUrl
        {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }

        public bool BeginGroup
        {
            get { return beginGroup; }
            set { beginGroup = value; }
        }

        public Object Param
        {
            get { return param; }
            set { param = value; }
        }

		public Shortcut Shortcut
		{
			get { return this.shortcut; }
			set { this.shortcut = value; }
		}

        private Boolean enabled = true;

        public Boolean Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }
        public String OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        public string ActionName
        {
            get { return actionName; }
            set { actionName = value; }
        }
        private string text;
        private Object param;
        private string icon;
        private string showPage;
        private String navigateUrl;
        private bool beginGroup = false;
        private String onClick;
        /// <summary>
        /// ActionName starts as an empty string, unlike text, icon, showPage, navigateUrl and
        /// onClick, which start null.
        /// </summary>
        private string actionName = String.Empty;
        private Shortcut shortcut;
        /// <summary>
        /// Created with the node and never reassigned, so ChildNodes is never null.
        /// </summary>
        private MenuNodeCollection childNodes = new MenuNodeCollection();

        private IHashObject actionExecuteParam;

        public IHashObject ActionExecuteParam
        {
            get => actionExecuteParam;
            set => actionExecuteParam = value;
        }
    }


    /// <summary>
    /// Named list type for child nodes; it adds nothing to List&lt;MenuNode&gt;.
    /// </summary>
    public class MenuNodeCollection : System.Collections.Generic.List<MenuNode>
    {
    }

}
