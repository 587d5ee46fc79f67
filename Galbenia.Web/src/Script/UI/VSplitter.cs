/*
 * Configures a vertical splitter control by supplying SplitterBase with its own CSS class and
 * script type name. In InitScript it first runs the base setup, then passes the mode, the left and
 * right box identifiers and the minimum width on as script properties.
 */
using System.Web;

namespace Galbenia.Web.Script.UI {
	/// <summary>
	/// 纵向分割条。（可处理 左/右区域的 点击显示/隐藏）
	/// </summary>
	public class VSplitter : SplitterBase {
		protected override string GetCssClass() {
			return "VSplitterEx";
		}

		protected override string GetScriptTypeName() {
			return "VSplitter";
		}

		VSplitterMode mode = VSplitterMode.HideLeft;
		/// <summary>
		/// 分割线在 拖动结束后，保持的行为状态。
		/// </summary>
		public VSplitterMode Mode {
			get { return this.mode; }
			set { this.mode = value; }
		}

		string forLeft;
		/// <summary>
		/// 左侧的盒子。（需要一个盒子包含住）
		/// </summary>
		public string ForLeft {
			get { return forLeft; }
			set { forLeft = value; }
		}

		string forRight;
		/// <summary>
		/// 右侧的盒子。（需要一个盒子包含住）
		/// </summary>
		public string ForRight {
			get { return forRight; }
			set { forRight = value; }
		}

		int minWidth = 70;
		/// <summary>
		/// 左右侧允许的最小宽度。
		/// </summary>
		public int MinWidth {
			get { return minWidth; }
			set { minWidth = value; }
		}

		protected override void InitScript() {
			base.InitScript();
			// Each third argument matches the initial value of its field (HideLeft, 70), so a
			// changed default must be updated in both places.
			AddScriptProperty("mode", this.mode, VSplitterMode.HideLeft);
			AddScriptProperty("forLeft", forLeft);
			AddScriptProperty("forRight", forRight);
			AddScriptProperty("minWidth", this.minWidth, 70);
		}
	}
}
