/*
 * Holds a list of AssemblyInfo configuration elements, keyed by each element's Assembly value.
 * System.Configuration builds the entries from config files through CreateNewElement. Code can
 * also add, remove, clear or index entries through the public members.
 */
namespace Galbenia.Web.Configuration
{
	using System.Configuration;

	public class AssemblyCollection : ConfigurationElementCollection
	{
		#region Public Properties
		/// <summary>
		/// 返回本类型当中所包含的属性
		/// </summary>
		protected override ConfigurationPropertyCollection Properties
		{
			get {return _properties;}
		}
		public AssemblyInfo this[int index]
		{
            get { return (AssemblyInfo)BaseGet(index); }
			set
			{
				// The setter replaces in place: any element already at the index is removed first,
				// so the new one takes that position.
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
                BaseAdd(index, value);
			}
		}
		#endregion

		#region Public Methods

		public void Add(AssemblyInfo assemblyInfo)
		{
			BaseAdd(assemblyInfo);
        }
		public void Remove(AssemblyInfo assemblyInfo)
		{
            // Removal goes by key, so any element whose Assembly value matches is removed, not
            // only this instance.
            BaseRemove(GetElementKey(assemblyInfo));
        }
        public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// 创建一个子节点
		/// </summary>
		protected override ConfigurationElement CreateNewElement()
		{
			return new AssemblyInfo();
		}
		/// <summary>
		/// 获得子节点的关键字
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
            return ((AssemblyInfo)element).Assembly;
        }
		/// <summary>
		/// Empty, because the collection has no attributes of its own, only child elements.
		/// </summary>
		private static ConfigurationPropertyCollection _properties = new ConfigurationPropertyCollection();
		#endregion
	}
}
