using Galbenia.Web.Script;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// Spacer基类
	/// </summary>
	public abstract class SpacerBase : WebControl
	{
		private int repeat = 1;

		/// <summary>
		/// 重复的次数
		/// </summary>
		public int Repeat
		{
			get
			{
				return repeat;
			}
			set
			{
				repeat = value;
			}
		}

		/// <summary>
		/// 渲染标记
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderTag(HtmlTextWriter writer)
		{
			if (repeat > 1)
			{
				for (int i = 0; i < repeat; i++)
				{
					RenderOnce(writer);
				}
			}
			else
			{
				RenderOnce(writer);
			}

			RegisterInitScript(writer);
		}

		/// <summary>
		/// 需要客户端脚本时才输出控件ID
		/// </summary>
		public override string ClientID
		{
			get
			{
				return NeedClientScript ? base.ClientID : null;
			}
		}

		/// <summary>
		/// 获取脚本类型的名称
		/// </summary>
		/// <returns></returns>
		protected override string GetScriptTypeName()
		{
			return NeedClientScript ? "NoFocusContainer" : null;
		}

		private void RenderOnce(HtmlTextWriter writer)
		{
			this.BeginRender(writer);
			Render(writer);
			this.EndRender(writer);
		}
	}

	/// <summary>
	/// 横向空间控件
	/// </summary>
	public class HSpacer : SpacerBase
	{
		private string cssClass;
		private string text;

		/// <summary>
		/// 横向空间宽度
		/// </summary>
		public int Width
		{
			get
			{
				return Style.PaddingLeftPixel + 1;
			}
			set
			{
				Style.PaddingLeftPixel = value - 1;
			}
		}

		/// <summary>
		/// 样式名
		/// </summary>
		public string CssClass
		{
			get { return cssClass; }
			set { cssClass = value; }
		}

		/// <summary>
		/// 显示文字
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// 获取CSS类
		/// </summary>
		/// <returns></returns>
		protected override string GetCssClass()
		{
			return string.IsNullOrEmpty(cssClass) ? "HSpacer" : cssClass;
		}

		/// <summary>
		/// 控件渲染开始
		/// </summary>
		/// <param name="writer">渲染输出</param>
		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);

			writer.WriteBeginSpan();
		}

		/// <summary>
		/// 控件渲染结束
		/// </summary>
		/// <param name="writer">渲染输出</param>
		protected override void EndRender(HtmlTextWriter writer)
		{
			// In standards mode the span is made inline-block with zero width, so the padding
			// alone sets its size. The style is set before base.EndRender, presumably so it is
			// written with the tag.
			if (context.Browser.IsStandard)
			{
				Style.Width = 0;
				Style.Display = "inline-block";
			}
			base.EndRender(writer);

			// &nbsp; keeps an empty span from collapsing.
			writer.WriteText(string.IsNullOrEmpty(text) ? "&nbsp;" : text);
			writer.WriteEndTag();
		}
	}

	/// <summary>
	/// 纵向空间控件
	/// </summary>
	public class VSpacer : SpacerBase
	{
		/// <summary>
		/// 纵向空间高度
		/// </summary>
		public int Height
		{
			get
			{
				return Style.Height;
			}
			set
			{
				Style.Height = value;
			}
		}

		/// <summary>
		/// 获取CSS类
		/// </summary>
		/// <returns></returns>
		protected override string GetCssClass()
		{
			return "VSpacer";
		}

		/// <summary>
		/// 控件渲染开始
		/// </summary>
		/// <param name="writer">渲染输出</param>
		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);

			writer.WriteBeginTable();
			writer.WriteTableAttribute();
			writer.WriteBeginInlineTag("tr");
			writer.WriteBeginInlineTag("td");
		}

		/// <summary>
		/// 控件渲染结束
		/// </summary>
		/// <param name="writer">渲染输出</param>
		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);

			// The closing calls unwind td, tr and table in reverse order of the opening calls in
			// BeginRender.
			writer.WriteEndInlineTag(false);
			writer.WriteEndInlineTag(false);
			writer.WriteEndInlineTag();
		}
	}

	/// <summary>
	/// 表格行删除链接列
	/// </summary>
	public class RowDeleteColumn : Column
	{
		private string onClick;

		/// <summary>
		/// RowDeleteColumn构造函数
		/// </summary>
		public RowDeleteColumn()
		{
			Width = 16;
			ReadOnly = true;
			// The column is created disabled, read-only and out of the tab order, with a fixed
			// name and a width of 16. Deletion happens only through the client click handler set
			// in OnClick.
			Enabled = false;
			TabStop = false;
			Name = "__rowDelete";
		}

		/// <summary>
		/// 获取当前类型的脚本类型名称
		/// </summary>
		/// <returns></returns>
		protected override string GetScriptTypeName()
		{
			return "RowDeleteColumn";
		}

		/// <summary>
		/// 获取文字对齐
		/// </summary>
		/// <returns></returns>
		protected override string GetTextAlign()
		{
			return "center";
		}

		/// <summary>
		/// 初始化客户端脚本
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();
			AddScriptEvent("click", onClick);
		}

		/// <summary>
		/// 删除表格行的方法名称（注意需要填写ClientObject参数为Table）
		/// </summary>
		public string OnClick
		{
			get
			{
				return onClick;
			}
			set
			{
				onClick = value;
			}
		}
	}
}
