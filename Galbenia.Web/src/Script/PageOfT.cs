/*
 * A page typed by its parameter class: a new T is made up front, then replaced by a converted
 * value in SetPageParams.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Galbenia.Web.Script
{
	public class Page<T> : Page where T : new()
	{
		protected T pageParams;

		public Page()
		{
			this.pageParams = typeof(T).IsValueType ? default(T) : new T();
		}

		public override void SetPageParams(IDictionary<string, object> pageParams)
		{
			this.pageParams = this.ConvertToType<T>(pageParams);
		}
	}
}
