/*
 * Helps checks on a deserialized instance report problems. CheckMissingProperty tests a value with
 * IsNullOrEmpty. MissingProperty builds a message from the instance's runtime type name and the
 * property name. Every ThrowError overload ends in the XmlSerializer's ThrowError.
 */
using System;
using System.Collections;

namespace Galbenia.Serialization.Xml
{
	/// <summary>
	/// Validation的辅助类
	/// </summary>
	public sealed class ValidationHelper
	{
        internal ValidationHelper(XmlSerializer serializer, object instance)
        {
            this.serializer = serializer;
            if (instance == null) throw new ArgumentNullException("instance");
            this.instance = instance;
        }

        private object instance;
        private XmlSerializer serializer;

		/// <summary>
		/// 如果指定的值为空，则抛出异常。
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void CheckMissingProperty(string name, object value)
		{
			if (IsNullOrEmpty(value)) MissingProperty(name);
		}

		/// <summary>
		/// 判断指定的参数（若字符串、集合等）是否为空。如果为空，返回true，否则，返回false。
		/// </summary>
		/// <param name="value">参数</param>
		public static bool IsNullOrEmpty(object value)
		{
			// Only null, a zero-length string or an ICollection with Count 0 count as empty; a
			// string of spaces, the int 0 or a non-collection IEnumerable with no elements all
			// return false.
			if (value == null)
			{
				return true;
			}
			else if (value is string)
			{
				return ((string)value).Length == 0;
			}
            else if (value is ICollection)
			{
                return ((ICollection)value).Count == 0;
			}
			else
			{
                return false;
			}
		}

		/// <summary>
		/// 引发异常
		/// </summary>
		/// <param name="name">未指定的属性名</param>
		public void MissingProperty(string name)
		{
			ThrowError("“{0}”必须指定“{1}”属性", instance.GetType().Name, name);
		}

		/// <summary>
		/// 格式化参数，并输出
		/// </summary>
		/// <param name="format">要格式化的字符串</param>
		/// <param name="args">格式化参数</param>
		public void ThrowError(string format, params object[] args)
		{
			// The format follows string.Format rules, so a stray brace in it throws
			// FormatException before the serializer is reached.
			ThrowError(string.Format(format, args));
		}

		/// <summary>
		/// 输出错误
		/// </summary>
		public void ThrowError(string message)
		{
            serializer.ThrowError(message);
		}
	}
}
