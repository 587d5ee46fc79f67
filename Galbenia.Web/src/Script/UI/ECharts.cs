/*
 * Chart control that registers the echarts-all.js include, then passes its data source and a
 * beforeDataBind handler to a client script type named ECharts. It renders as a div with CSS class
 * ECharts. Its size defaults to 400 by 300 and is stored in the control's Style.
 */
namespace Galbenia.Web.Script.UI
{
	[ChildType(TypeName = "Control")]
	public class ECharts : WebControlEx
	{
		public ECharts()
		{
			this.Width = 400;
			this.Height = 300;
		}

		protected override string GetScriptTypeName()
		{
			return "ECharts";
		}

		protected override string GetCssClass()
		{
			return "ECharts";
		}

		private object _dataSource;
		private string _beforeDataBind;

		protected override void InitScript()
		{
			// The script include is registered before the base InitScript adds its own script
			// properties.
			this.Page.RegisterGalbeniaScriptResourceInclude("js/echarts-all.js");

			base.InitScript();
			// The data source object is handed to the script properties as it is; nothing here
			// converts it.
			this.AddScriptProperty("dataSource", _dataSource);
			this.AddScriptEvent("beforeDataBind", _beforeDataBind);
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);
			writer.WriteEndTag();
		}

		public object DataSource
		{
			get { return this._dataSource; }
			set { this._dataSource = value; }
		}

		/// <summary>
		/// Width and Height keep no value of their own; they forward to Style.Width and
		/// Style.Height, so the constructor's defaults are stored there.
		/// </summary>
		public int Width
		{
			get { return this.Style.Width; }
			set { this.Style.Width = value; }
		}

		public int Height
		{
			get { return this.Style.Height; }
			set { this.Style.Height = value; }
		}

		public string OnBeforeDataBind
		{
			get { return _beforeDataBind; }
			set { _beforeDataBind = value; }
		}
	}
}
