/*
 * Declares two attributes that hold settings and do nothing themselves: one marks a property or
 * field, the other marks a class and carries a table name and a lower-case-key flag.
 */
using System;

namespace Galbenia.Web.Ajax {
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ScriptIgnoreAttribute : Attribute {
        public ScriptIgnoreAttribute() {
        }

    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EntityClassAttribute : Attribute {
        private string _tableName;
        /// <summary>
        /// Starts as true, so LowerCaseKey stays true unless a usage sets it to false.
        /// </summary>
        private bool _lowerCaseKey = true;

        public EntityClassAttribute() {
        }

        public bool LowerCaseKey {
            get { return _lowerCaseKey; }
            set { _lowerCaseKey = value; }
        }

        public string TableName {
            get { return _tableName; }
            set { _tableName = value; }
        }
    }
}
