/*
 * Attribute that names one type to be generated as a script type, optionally with a script type
 * identifier. It may be placed several times on the same class, interface or method. The
 * constructor rejects a null type, and ScriptTypeId reads back as an empty string when it was
 * never set.
 */
using System;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Ajax
{
	/// <summary>
	/// 自动生成脚本类型的属性
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface, AllowMultiple = true)]
	public sealed class GenerateScriptTypeAttribute : Attribute
	{
		/// <summary>
		/// Holds the type given to the constructor, which throws before storing null, so this is
		/// non-null once an instance exists.
		/// </summary>
		private Type _type;
///
    /// 类型标识。使用服务页面的类型相同名称时，Web组件自动生成JavaScript类型的时候，会使用此属性来做类型名称，防止重命名。
    /// 本属性是可选的。对同一类型，请在所有<see cref="GenerateScriptTypeAttribute"/>属性中使用相同的类型标识符。
    /// </summary>
    /// <value></value>
		private string _typeId;
		
    /// <summary>
    /// 自动生成脚本类型。
    /// </summary>
    /// <param name="type">要自动生成脚本类型的类型。</param>
		public GenerateScriptTypeAttribute(Type type)
		{
			if(type == null)
			{
				throw new ArgumentNullException("type");
			}
			_type = type;
		}

///
    /// 要自动生成脚本类型的类型。
    /// </summary>
    /// <value></value>
		public Type Type
		{
			get { return _type; }
		}

///
    /// 类型标识。使用服务页面的类型相同名称时，Web组件自动生成JavaScript类型的时候，会使用此属性来做类型名称，防止重命名。
    /// 本属性是可选的。对同一类型，请在所有<see cref="GenerateScriptTypeAttribute"/>属性中使用相同的类型标识符。
    /// </summary>
    /// <value></value>
		public string ScriptTypeId
		{
			get {
				// Null-coalescing means an unset or null identifier is returned as String.Empty,
				// so callers never receive null.
				return _typeId ?? String.Empty; 
			}
			set { 
				_typeId = value;
			}
		}
	}
}
