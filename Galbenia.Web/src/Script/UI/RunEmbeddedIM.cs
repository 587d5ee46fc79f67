/*
 * Chooses which IM embedders apply and collects their HTML. With a null tag every type is
 * produced, QQ first and then AliIM. Otherwise only types whose tag value is non-empty are
 * produced. `GetIMHash` keys each result by `IMName`, and `RenderHTML` joins the results in order.
 * Each call builds new embedder objects, so every address is extended exactly once per call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 运行IM嵌入对象，想要扩展IM列表，请在此方法中添加新的IM对象
	/// </summary>
	class RunEmbeddedIM{
		//传入的IMStatusTag对象;
		IMStatusTag imStatusTag; 

		public RunEmbeddedIM(IMStatusTag imStatusTag) {
			this.imStatusTag = imStatusTag;
		}
		WeakReference outputHash = new WeakReference(null);
		private IEnumerator<IEmbeddedIM> createNewEmbeddedObj()
		{
			// The null check comes first, so tag properties are never read when there is no tag.
			if (imStatusTag == null || !string.IsNullOrEmpty(imStatusTag.QQ))
			{
				yield return new EmbeddedQQ(imStatusTag);
			}
			if (imStatusTag == null || !string.IsNullOrEmpty(imStatusTag.AliIM)) {
				yield return new EmbeddedAliIM(imStatusTag);
			}
		}
		/// <summary>
		/// 获得IM对象的类型名称和该对象渲染后的Html字符串
		/// </summary>
		/// <returns>以类型名称为key，渲染后的Html字符串为value的hash表</returns>
		public Dictionary<string, string> GetIMHash() {
			Dictionary<string, string> outputHash = new Dictionary<string, string>();
			IEnumerator<IEmbeddedIM> em = createNewEmbeddedObj();
			while (em.MoveNext()) {	
				IEmbeddedIM embeddedObj = em.Current;
				//hash key为对象类型，value为该对象渲染后的Html字符串
				outputHash.Add(embeddedObj.IMName, embeddedObj.GeneratorEmbeddedHtml());
			}
			return outputHash;
		}

		/// <summary>
		/// 将运行的IM对象拼装为嵌入Html字符串
		/// </summary>
		public string RenderHTML() {
			StringBuilder sb = new StringBuilder();
			IEnumerator<IEmbeddedIM> em = createNewEmbeddedObj();
			while (em.MoveNext())
			{
				sb.Append(em.Current.GeneratorEmbeddedHtml());
			}
			return sb.ToString();
		}
	}
}
