/*
 * Control that shows IM status for its own `QQ`, `Key` and `AliIM` values. `BeginRender` opens a
 * div. `EndRender` writes the HTML from `RunEmbeddedIM` for this tag and then closes it.
 */
using Galbenia;

namespace Galbenia.Web.Script.UI
{
	public class IMStatusTag:WebControl {

		string _QQ = null;
		/// <summary>
		/// Defaults to "", so QQ uses the parameter path until `Key` is set.
		/// </summary>
		string _key = "";
		string _AliIM = null;



		public IMStatusTag()
		{
		}

		/// <summary>
		/// QQ
		/// </summary>
		public string QQ {
			get { return _QQ; }
			set { _QQ = value;}
		}
		/// <summary>
		/// 企业QQ Key
		/// </summary>
		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}

		/// <summary>
		/// AliIM淘宝旺旺
		/// </summary>
		public string AliIM {
			get { return _AliIM; }
			set { _AliIM = value; }
		}


		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);
			// Only IMs with a non-empty value are written. The `Key` script path also needs a
			// non-empty `QQ`. If neither IM has a value, only the empty div is written.
			writer.WriteText(renderBaseHtml());
			writer.WriteEndInlineTag();
		}

		private string renderBaseHtml() {
			RunEmbeddedIM imEmbedObj = new RunEmbeddedIM(this);
			return imEmbedObj.RenderHTML();
		}
    }
}
