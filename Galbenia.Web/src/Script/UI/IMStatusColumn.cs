/*
 * Read-only, centre-aligned grid column that shows IM status. `InitScript` passes the client
 * script an `items` map from IM name to an HTML template that holds {imid} and {hint}
 * placeholders. It also passes the names of the row fields that hold the QQ, AliIM and hint
 * values. The map is built once by `RunEmbeddedIM` with no tag and kept in a static
 * `WeakReference` shared by every column.
 */
using System;
using System.Collections.Generic;
using Galbenia;
using Galbenia.Web.Script;

namespace Galbenia.Web.Script.UI
{
	public class IMStatusColumn:Column {

		string dataHintField;
		string _QQField = null;
		string _AliIMField = null;

		public IMStatusColumn()
		{
			this.ReadOnly = true;
		}
		/// <summary>
		/// 提示字段
		/// </summary>
		public string DataHintField {
			get { return dataHintField; }
			set { dataHintField = value; }
		}
		/// <summary>
		/// QQ 字段
		/// </summary>
		public string QQField
		{
			get { return _QQField; }
			set { _QQField = value; }
		}
		/// <summary>
		/// 商家旺旺（淘宝）字段
		/// </summary>
		public string AliIMField {
			get { return _AliIMField; }
			set { _AliIMField = value; }
		}
		protected override string GetHeaderAlign()
		{
			return "center";
		}

		protected override string GetTextAlign()
		{
			return "center";
		}

		protected override string GetScriptTypeName()
		{
			return "IMStatusColumn";
		}

		/// <summary>
		/// The garbage collector may drop the cached map. In that case the next `InitScript`
		/// rebuilds it.
		/// </summary>
		private static WeakReference templateHash = new WeakReference(null);
		//缓存IM对应之html
		protected override void InitScript()
		{
			base.InitScript();
			if (null == templateHash.Target) {
				// A null tag makes `RunEmbeddedIM` yield every IM type with placeholders, so the
				// map has the keys "QQ" and "AliIM".
				RunEmbeddedIM runObj = new RunEmbeddedIM(null);
				templateHash.Target = runObj.GetIMHash();
			}
			Dictionary<string, string> hash = (Dictionary<string, string>)templateHash.Target;

			this.AddScriptProperty("items", hash);
			this.AddScriptProperty("qqField", this.QQField);
			this.AddScriptProperty("aliIMField", this.AliIMField);
			this.AddScriptProperty("dataHintField", this.dataHintField);
		}


    }
}
