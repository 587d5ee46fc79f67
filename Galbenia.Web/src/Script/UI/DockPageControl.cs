/*
 * PageControl variant whose script type is DockPageControl, with a tab position and a default
 * height of 30. PageControl.EndRender checks this type name: the tab body gets zero width and
 * height, and no tab page stays in place as the selected one.
 */
namespace Galbenia.Web.Script.UI
{
	using System;
	using Galbenia.Web.Script;




	/// <summary>
	/// 模拟<see cref="System.Windows.Forms.TabControl"/>的功能。
	/// </summary>
	[ChildType(new Type[] { }, TypeName = "TabPage")]
	public class DockPageControl : PageControl
	{
		public DockPageControl()
		{
			this.Height = 30;
		}

		protected override string GetScriptTypeName()
		{
			return "DockPageControl";
		}

		protected override void InitScript()
		{
			base.InitScript();
			this.AddScriptProperty("tabPosition", this._tabPosition);
			// An explicit style width is sent when it is positive; otherwise the width field, 30,
			// is sent.
			this.AddScriptProperty("width", this.Style.Width > 0 ? this.Style.Width : this.width);
			this.AddScriptProperty("height", this.Height);
		}

		private TabPosition _tabPosition = Galbenia.Web.Script.TabPosition.Top;
		private int width = 30;



		/// <summary>
		/// 使用它来改变DockPageControl的位置。
		/// 
		/// 说明：改变DockPageControl的位置后，需要手动设置它的宽或高。
		/// </summary>
		public TabPosition TabPosition { get { return this._tabPosition; } set { this._tabPosition = value; } }
	}
}
