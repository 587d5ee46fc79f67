/*
 * Creates script tags by instantiating one configured type through its parameterless constructor,
 * and turns any creation failure into a ScriptException.
 */
using System;
using Galbenia.Expressions;

namespace Galbenia.Web.Script.Internal
{
	internal class DefaultTagFactory : ITagFactory
	{
		private Type tagType;
		public DefaultTagFactory()
		{
		}
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="tagType">指向要创建的Tag类型</param>
		public DefaultTagFactory(Type tagType)
		{
			this.tagType = tagType;
		}
		#region ITagFactory ITagFactory
		public ITag CreateTag(string name, XmlAttributes attributes)
		{
			try
			{
				// The name and attributes are not used; each call returns a new instance of the
				// same type.
				return (ITag)Activator.CreateInstance(tagType);
			}
			catch(Exception exception)
			{
				throw new ScriptException(exception);
			}
		}
		#endregion
	}
}
