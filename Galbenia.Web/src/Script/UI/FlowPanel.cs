/*
 * Renders a flow panel as a div with the classes FlowPanel and OverHide, with its child controls
 * written inside that div. InitScript passes the caption, IDs, sizes, layout direction and
 * configuration fields to the client script type FlowPanel. Saved configuration data is loaded
 * only when AllowConfig is true.
 */
namespace Galbenia.Web.Script.UI
{
	[ChildType(typeof(IWebControl), TypeName="Control")]
	public class FlowPanel : WebControl
	{	
		private string _caption;
		private string _popupIds;		
		private string _relationIds;
		private int _itemLabelWidth;
		private int _itemWidth;
		private int configID;
		private bool _allowConfig = false;
		private LayoutDirection _layoutDirection = LayoutDirection.Horz;

		protected override string GetScriptTypeName()
		{
			return "FlowPanel";
		}

		protected override string GetCssClass()
		{
			return "FlowPanel OverHide";
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);

			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);

			// The body is written after base.EndRender, so child controls end up inside the div
			// opened in BeginRender, before it is closed.
			InvokeBody(writer);
			writer.WriteEndTag(); // div
		}

		protected override void InitScript()
		{
			base.InitScript ();

			if ( AllowConfig )
			{
				// The configuration key joins GUID and ConfigID with an underscore, so a GUID of G
				// with ConfigID 3 loads G_3.
				AddScriptProperty("configData", PanelConfig.LoadData(GUID + "_" + configID));
			}
			
			AddScriptProperty("guid", GUID);
			AddScriptProperty("configID", configID);
			AddScriptProperty("allowConfig", _allowConfig);
			AddScriptProperty("caption", _caption);
			AddScriptProperty("popupIds", _popupIds);
			AddScriptProperty("relationIds", _relationIds);
			// These three properties are passed with a third argument equal to their field's
			// initial value: 0, 0 and Horz.
			AddScriptProperty("itemWidth", _itemWidth, 0);
			AddScriptProperty("itemLabelWidth", _itemLabelWidth, 0);
			AddScriptProperty("layoutDirection", _layoutDirection, LayoutDirection.Horz);
		}
		
		public int ConfigID
		{
			get { return configID; }
			set { configID = value; }
		}
		
		public string Caption
		{
			get { return _caption; }
			set { _caption = value; }
		}
		
		public string PopupIds
		{
			get { return _popupIds; }
			set { _popupIds = value; }
		}
		
		public string RelationIds
		{
			get { return _relationIds; }
			set { _relationIds = value; }
		}
		
		public bool AllowConfig
		{
			get { return _allowConfig; }
			set { _allowConfig = value; }
		}
		
		/// <summary>
		/// Width and Height are stored on Style and have no fields of their own.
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
		
		public int ItemWidth
		{
			get { return _itemWidth; }
			set { _itemWidth = value; }
		}

		public int ItemLabelWidth
		{
			get { return _itemLabelWidth; }
			set { _itemLabelWidth = value; }
		}
		
		public LayoutDirection LayoutDirection
		{
			get { return _layoutDirection; }
			set { _layoutDirection = value; }
		}
	}
}
