/*
 * Attribute for script tag classes that lists the tag types accepted as children and names the
 * tag's own type and its children's type. NotChildTypeAttribute reuses the same storage for a
 * separate list of types.
 */
using System;

namespace Galbenia.Web.Script
{
	[AttributeUsage(AttributeTargets.Class,
	  AllowMultiple = false, Inherited = false)]
	public class ChildTypeAttribute : Attribute
	{
		protected Type[] childTypes;

		public ChildTypeAttribute(params Type[] args)
		{
			childTypes = args;
			// When no types are given, TypeName keeps its empty default unless it is set by name
			// in the attribute usage. Otherwise it defaults to the first type's short name, e.g.
			// typeof(Block) gives "Block".
			if (args.Length > 0)
			{
				typeName = args[0].Name;
			}
		}

		private string typeName = "";
		public string TypeName
		{
			get
			{
				return typeName;
			}
			set
			{
				typeName = value;
			}
		}

		private string childTypeName = "";
		public string ChildTypeName
		{
			get
			{
				return childTypeName;
			}
			set
			{
				childTypeName = value;
			}
		}

		public Type[] ChildTypes
		{
			get
			{
				return childTypes;
			}
		}
	}

	public class NotChildTypeAttribute : ChildTypeAttribute
	{
		public NotChildTypeAttribute(params Type[] args)
			: base(new Type[0])
		{
			childTypes = args;
		}
	}
}
