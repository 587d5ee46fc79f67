/*
 * Mutable metadata record for one mapped member: property name and type, column name, FieldKind,
 * an IsCuid flag, an optional foreign table and field, a database-ignore flag, and a field name
 * used for copies. Every property is a plain get/set over its backing field with no checks, so
 * keeping the values consistent is up to the code that fills them. Being internal and sealed, it
 * is used only inside this assembly.
 */
using System;

namespace Galbenia.Web.ORM.Internal
{
	/// <summary>表示一个字段元数据</summary>
	internal sealed class FieldMetadata
	{
		private string propertyName;
		private Type propertyType;
		private FieldKind fieldKind;
		private string fieldName;
		private bool isCuid;
		/// <summary>
		/// The foreign table and foreign field are set independently; assigning one does not assign
		/// the other.
		/// </summary>
		private TableMetadata foreignTable;
		private FieldMetadata foreignField;
		/// <summary>是否为数据库忽略的字段</summary>
		private bool isDbIgnore;
		
		/// <summary>获取或设置类属性名</summary>
		/// <value>The name of the property.</value>
		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}
		
		/// <summary>获取或设置成员类型</summary>
		/// <value>The type of the member.</value>
		public Type PropertyType
		{
			get { return propertyType; }
			set { propertyType = value; }
		}

		public FieldKind FieldKind
		{
			get { return fieldKind; }
			set { fieldKind = value; }
		}
		
		/// <summary>获取或设置表的字段名或列名</summary>
		/// <value>The name of the field.</value>
		public string FieldName
		{
			get { return fieldName; }
			set { fieldName = value; }
		}

		public bool IsCuid
		{
			get { return isCuid; }
			set { isCuid = value; }
		}

		/// <summary>获取或设置外键表</summary>
		/// <value>The name of the external table.</value>
		public TableMetadata ForeignTable
		{
			get { return foreignTable; }
			set { foreignTable = value; }
		}
		
		/// <summary>外键表中的外键列</summary>
		/// <value>The external field.</value>
		public FieldMetadata ForeignField
		{
			get { return foreignField; }
			set { foreignField = value; }
		}

		/// <summary>是否为数据库忽略的字段</summary>
		public bool IsDbIgnore
		{
			get { return isDbIgnore; }
			set { isDbIgnore = value; }
		}
		
		private string copyFieldName;
		/// <summary>创建类副本时制定特定的字段名</summary>
		public string CopyFieldName
		{
			get { return copyFieldName; }
			set { copyFieldName = value; }
		}
	}
}
