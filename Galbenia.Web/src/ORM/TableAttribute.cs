/*
 * Marks an interface with the table it maps to. The name is fixed at construction, while IsCached
 * is an optional flag set as a named argument. AttributeUsage limits it to interfaces.
 */
namespace Galbenia.Web.ORM
{
    using System;

    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class TableAttribute : Attribute
    {
        private String tableName;
        private Boolean isCached;

        public TableAttribute(String tableName)
        {
            this.tableName = tableName;
        }

        public String TableName
        {
            get
            {
                return this.tableName;
            }
        }
        public Boolean IsCached
        {
            get
            {
                return this.isCached;
            }
            set
            {
                this.isCached = value;
            }
        }
    }
}
