/*
 * Pairs a ConfigKey with an untyped value, and equality and hashing look only at the key.
 */
using System;
using D9.Interface.Model;
using Galbenia;

namespace D9.Model
{
    public class ConfigManagerModel : IModel
    {
        public ConfigKey CfgName { get; set; }

        public object CfgValue { get; set; }

        public string SsTableName
        {
            get
            {
                // Computed on every read from CfgName through EnumDescription.GetFieldText, so
                // nothing is stored.
                return EnumDescription.GetFieldText(CfgName);
            }
        }

        /// <summary>
        /// Two instances with the same CfgName but different CfgValue are equal, so a HashSet or
        /// dictionary keeps only one of them.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is ConfigManagerModel)
            {
                ConfigManagerModel other = (ConfigManagerModel)obj;
                return this.CfgName == other.CfgName;
            }
            else
            {
                return base.Equals(obj);
            }


        }

        public override int GetHashCode()
        {
            return CfgName.GetHashCode();
        }

    }
}
