/*
 * Holds the configuration collection of PanelStyleInfo elements, keyed by Name, so the .NET
 * configuration system can build elements from config and look them up by name; the typed indexer
 * and Add, Remove and Clear wrap the base class's protected methods.
 */
namespace Galbenia.Web.Configuration
{
    using System.Configuration;
    
    public class PanelStyleCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Empty property set: the collection declares no attributes of its own.
        /// </summary>
        private static readonly ConfigurationPropertyCollection _properties = new ConfigurationPropertyCollection();
        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }
        public PanelStyleInfo this[int index]
        {
            get
            {
                return ((PanelStyleInfo)(BaseGet(index)));
            }
            set
            {
                // Assigning to an index replaces the element there: any existing one is removed
                // first, then the new one is inserted at the same position.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public void Add(PanelStyleInfo pathStyleInfo)
        {
            BaseAdd(pathStyleInfo);
        }

        public void Remove(PanelStyleInfo pathStyleInfo)
        {
            BaseRemove(GetElementKey(pathStyleInfo));
        }

        public void Clear()
        {
            BaseClear();
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PanelStyleInfo();
        }
        /// <summary>
        /// Name is the key, so Remove finds elements by name rather than by reference.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PanelStyleInfo)element).Name;
        }
    }
}
