/*
 * Renders a div that starts hidden and sits off-screen, containing the control's body content, and
 * registers a client script of type "HintBlock". The script is configured with an owner element ID
 * and popup placement and offsets. InitScript throws when OwnerID is not set, and DoTag writes
 * nothing while Visible is false.
 */
using System;
using System.Web.UI;

namespace Galbenia.Web.Script.Content
{
	[ChildType(new Type[] { }, TypeName = "Control")]
	public class HintBlock : ContentControl
	{
		#region 字段
		string ownerID;
		PopupLocation popupLocation = PopupLocation.LeftTop;
		int popupOffsetX = 0;
		int popupOffsetY = 0;
		#endregion

		#region 覆盖的方法
		protected override string GetScriptTypeName()
		{
			return "HintBlock";
		}

		public override void DoTag(HtmlTextWriter writer)
		{
			if (Visible)
			{
				base.DoTag(writer);
			}
		}
		/// <summary>
		/// 输出JS初始化脚本
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			if (string.IsNullOrEmpty(ownerID))
			{
				throw new MissingAttributeException("OwnerID");
			}

			AddScriptProperty("ownerId", ownerID);
			AddScriptProperty("popupLocation", popupLocation, PopupLocation.LeftTop);
			AddScriptProperty("popupOffsetX", popupOffsetX, 0);
			AddScriptProperty("popupOffsetY", popupOffsetY, 0);

		}
		#endregion

		#region 绘制相关
		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);

			writer.WriteBeginDiv();
		}
		protected override void EndRender(HtmlTextWriter writer)
		{
			// These style values are assigned just before base.EndRender and replace any set
			// earlier: hidden, absolute, left -1000 and top 0.
			this.Style.Visible = true;
			this.Style.Hidden = true;
			this.Style.Position ="absolute";
			this.Style.Left =-1000;
			this.Style.Top = 0;
			base.EndRender(writer);

			// The body goes inside the div opened in BeginRender, and WriteEndTag closes that div.
			InvokeBody(writer);

			writer.WriteEndTag();
		}
        #endregion

        #region 公开的属性
        public string OwnerID
		{
			get
			{
				return ownerID;
			}
			set
			{
				ownerID = value;
			}
		}

		public PopupLocation PopupLocation
		{
			get
			{
				return popupLocation;
			}
			set
			{
				popupLocation = value;
			}
		}

		public int PopupOffsetX
		{
			get
			{
				return popupOffsetX;
			}
			set
			{
				popupOffsetX = value;
			}
		}

		public int PopupOffsetY
		{
			get
			{
				return popupOffsetY;
			}
			set
			{
				popupOffsetY = value;
			}
		}
		#endregion
	}
}
