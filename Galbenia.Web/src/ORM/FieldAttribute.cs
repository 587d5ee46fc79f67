/*
 * Marks a property with a field name, given once in the constructor and read back through
 * FieldName.
 */
namespace Galbenia.Web.ORM
{
    using System;

    [AttributeUsage(AttributeTargets.Property )]
    public class FieldAttribute : Attribute
    {
        private string fieldName;

        public FieldAttribute(string fieldName)
        {
            this.fieldName = fieldName;
        }

        public string FieldName
        {
            get { return fieldName; }
        }
    }
}
