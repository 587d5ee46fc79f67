/*
 * Configures a horizontal splitter control by supplying SplitterBase with its own CSS class and
 * script type name. In InitScript it first runs the base setup, then passes the mode, the up and
 * down box identifiers and the minimum height on as script properties.
 */
using System.Web;

namespace Galbenia.Web.Script.UI {
	/// <summary>
	/// 横向分割条。（可处理 上/下区域的 点击显示/隐藏）
	/// </summary>
	public class HSplitter : SplitterBase {
		protected override string GetCssClass() {
			return "HSplitterEx";
		}

		protected override string GetScriptTypeName() {
			return "HSplitter";
		}

		protected override void InitScript() {
			base.InitScript();
			// Each third argument matches the initial value of its field (HideDown, 70), so a
			// changed default must be updated in both places.
			AddScriptProperty("mode", this.mode, HSplitterMode.HideDown);
			AddScriptProperty("forUp", forUp);
			AddScriptProperty("forDown", forDown);
			AddScriptProperty("minHeight", this.minHeight, 70);
		}

		HSplitterMode mode = HSplitterMode.HideDown;
		/// <summary>
		/// 分割线在 拖动结束后，保持的行为状态。
		/// </summary>
		public HSplitterMode Mode {
			get { return this.mode; }
			set { this.mode = value; }
		}

		string forUp;
		/// <summary>
		/// 上方的盒子。（需要一个盒子包含住）
		/// </summary>
		public string ForUp {
			get { return forUp; }
			set { forUp = value; }
		}

		string forDown;
		/// <summary>
		/// 下方的盒子。（需要一个盒子包含住）
		/// </summary>
		public string ForDown {
			get { return forDown; }
			set { forDown = value; }
		}

		int minHeight = 70;
		/// <summary>
		/// 上下侧允许的最小高度。
		/// </summary>
		public int MinHeight {
			get { return minHeight; }
			set { minHeight = value; }
		}
	}
}
