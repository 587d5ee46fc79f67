/*
 * Marks a field as the primary key, carrying an optional field name and an isCuid flag that the
 * IsCuid property exposes.
 */
namespace Galbenia.Web.ORM{
    public sealed class PrimaryKeyAttribute : FieldAttribute {
        private bool isCuid;

        public PrimaryKeyAttribute(string fieldName)
            : this(fieldName, false) {
        }

        /// <summary>
        /// Passes a null field name on to the base attribute.
        /// </summary>
        public PrimaryKeyAttribute(bool isCuid)
            : this(null, isCuid) {
        }

        public PrimaryKeyAttribute(string fieldName, bool isCuid)
            : base(fieldName) {
            this.isCuid = isCuid;
        }

        public bool IsCuid {
            get {
                return isCuid;
            }
        }
    }
}
