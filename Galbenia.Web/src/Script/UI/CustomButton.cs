/*
 * Base for clickable controls. InitScript sends the button kind, the web method name and the
 * client click and mouse events to script. It also sends help info looked up by the control's GUID
 * when a help manager is configured. RegisterInitScript runs the body after the base registration
 * when actions are supported, so child action tags register their script after the button's.
 */
namespace Galbenia.Web.Script.UI
{

    /// <summary>
    /// 网页控件页面对象模型的标准类型。
    /// </summary>
	public class CustomButton : WebControl
	{
		protected ButtonKind buttonKind = ButtonKind.None;
		private string webMethod;
		private bool supportsAction = true;
		private string onClick;
        private string _onMouseOver;
        private string _onMouseOut;

        protected override void InitScript()
        {
			base.InitScript();

			// With no help manager the lookup is skipped, and no helpInfo is added when the
			// manager has no entry for this GUID.
			if (Settings.HelpManager != null)
			{
				HelpInfo helpInfo = Settings.HelpManager.GetHelpInfo(GUID);
				if (helpInfo != null)
				{
					AddScriptProperty("helpInfo", helpInfo.ToObject());
				}
			}
            // ButtonKind.None is passed as this property's default value.
            AddScriptProperty("buttonKind", buttonKind, ButtonKind.None);
            AddScriptProperty("webMethod", webMethod);
            AddScriptEvent("click", onClick);
            AddScriptEvent("mouseOver", _onMouseOver);
            AddScriptEvent("mouseOut", _onMouseOut);
        }

        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            base.RegisterInitScript(writer);
            
            // Subclasses can clear SupportsAction to skip the body, so nested child tags add no
            // script.
            if (supportsAction)
            { 
                InvokeBody(writer);
            }
        }

        public string OnMouseOver
        {
            get { return _onMouseOver; }
            set { _onMouseOver = value; }
        }

        public string OnMouseOut
        {
            get { return _onMouseOut; }
            set { _onMouseOut = value; }
        }

		protected bool SupportsAction
		{
			get { return supportsAction; }
			set {supportsAction = value;}
		}

        /// <summary>
        /// 获取和设置控件的默认按钮功能。
        /// </summary>
        public ButtonKind ButtonKind
        {
            get { return buttonKind; }
            set { buttonKind = value; }
        }

    	/// <summary>
		/// 获取和设置客户端单击事件。
		/// </summary>
		public string OnClick
		{
			get { return onClick; }
			set { onClick = value; }
		}

		/// <summary>
		/// 在客户端触发事件时要调用的服务器端WebMethod名称。
		/// </summary>
		public string WebMethod
		{
			get { return webMethod; }
			set { webMethod = value; }
		}

		/// <summary>
		/// 获取或设置此控件的宽度。
		/// </summary>
		public int Width
		{
			// Reads and writes Style.Width directly; Button's auto width only applies while this
			// is 0.
			get { return Style.Width; }
			set { Style.Width = value; }
		}

		/// <summary>
		/// 获取或设置此控件的高度。
		/// </summary>
		public int Height
		{
			get { return Style.Height; }
			set { Style.Height = value; }
		}
	}
}
