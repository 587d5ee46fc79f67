/*
 * Base for tags accepting any attribute name; every attribute reports type object.
 */
using System;

namespace Galbenia.Web.Script
{

	public abstract class DynaTag : Tag, IDynaTag
	{
        public abstract void SetAttribute(string name, object value);

		public Type GetAttributeType(string name)
		{
			return typeof(object);
		}
	}
}
