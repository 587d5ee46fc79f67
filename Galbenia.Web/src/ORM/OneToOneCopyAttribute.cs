/*
 * Adds a required foreign type and copy field name to the field mapping, plus an optional
 * ForeignKey.
 */
namespace Galbenia.Web.ORM
{
    using System;

    public sealed class OneToOneCopyAttribute : FieldAttribute
    {
        public OneToOneCopyAttribute(string fieldName, Type foreignType, string copyFieldName)
            : base(fieldName)
        {
            // Empty strings are rejected the same way as nulls, both with ArgumentNullException.
            if (string.IsNullOrEmpty(fieldName))
                throw new ArgumentNullException("fieldName");

            if (foreignType == null)
                throw new ArgumentNullException("foreignType");

            if (string.IsNullOrEmpty(copyFieldName))
                throw new ArgumentNullException("foreignFieldName");


            ForeignType = foreignType;
            CopyFieldName = copyFieldName;
        }

        public System.Type ForeignType { get; private set; }
        public string CopyFieldName { get; private set; }

        /// <summary>
        /// Only ForeignKey has a public setter, so it is given as a named argument where the
        /// attribute is applied and is never checked.
        /// </summary>
        public string ForeignKey { get; set; }
    }
}
