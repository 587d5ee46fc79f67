/*
 * A navigation bar control. It uses "NavBar" as both its CSS class and its client script type,
 * renders as a div that wraps its body content, and holds its NavGroup children in Items.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 导航条
    /// </summary>
    [ChildType(typeof(NavGroup),TypeName="NavGroup")]
    public class NavBar : WebControlEx, ITagWithNavGroups
    {
        private const string cNavBar = "NavBar";

        protected override string GetCssClass()
        {
            return cNavBar;
        }

        protected override string GetScriptTypeName()
        {
            return cNavBar;
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            // Opens the outer div after the base start output. EndRender closes it.
            writer.WriteBeginDiv();
        }
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // Body content is written after the base end output and before the div is closed, so
            // it stays inside the div.
            InvokeBody(writer);           
            writer.WriteEndTag();//div
        }

        protected override void InitScript()
        {
            base.InitScript();//不要忘了
        }
        #region NavBarSize Members

        /// <summary>
        /// Reads and writes the width stored in Style.
        /// </summary>
        public int Width
        {
            get
            {                
                return this.Style.Width;
            }
            set
            {
                this.Style.Width = value;
            }
        }
        #endregion
        /// <summary>
        /// Created with the control, so Items is never null.
        /// </summary>
        private NavGroupCollection items = new NavGroupCollection();
        /// <summary>
        /// 导航组
        /// </summary>
        public NavGroupCollection Items
        {
            get { return items; }
        }
    }
    /// <summary>
    /// NavGroup的集合
    /// </summary>
    public sealed class NavGroupCollection : System.Collections.Generic.List<NavGroup>
    {
    }

    /// <summary>
    /// A plain list of NavBarItem with no added behaviour.
    /// </summary>
    public sealed class NavItemCollection : System.Collections.Generic.List<NavBarItem>
    {
    }
}
