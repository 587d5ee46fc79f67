/*
 * Records one attribute value as a literal, a context name or a default. Assigning a literal sets
 * HasSetValue, so even a null literal counts as set.
 */
namespace Galbenia.Web.Script
{
    internal class ValueMap
    {
        public bool HasSetValue { get; private set; }
        private object setValue;
        public object DefaultValue { get; set; }
        public string ContextName { get; set; }

        public object SetValue
        {
            get { return setValue; }
            set {
                HasSetValue = true;
                setValue = value;
            }
        }
    }
}
