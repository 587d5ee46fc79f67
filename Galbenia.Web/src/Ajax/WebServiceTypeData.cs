/*
 * Holds a type's name and namespace together with its runtime Type. All three are set once in the
 * constructor and exposed only through internal read-only properties.
 */
using System;
using System.Web.UI;

namespace Galbenia.Web.Ajax 
{
	internal class WebServiceTypeData
	{
		#region Fields

		private string _typeName;
		private string _typeNamespace;
		private Type _actualType;

		#endregion

		internal WebServiceTypeData(string name, string ns, Type type)
		{
			_typeName = name;
			_typeNamespace = ns;
			_actualType = type;
		}

		internal string TypeName
		{
			get { return _typeName; }
		}

		internal string TypeNamespace
		{
			get { return _typeNamespace; }
		}

		internal Type Type
		{
			get { return _actualType; }
		}	
	}
}
