/*
 * Holds a list of PathInfo configuration elements keyed by each element's Name.
 * System.Configuration fills it while reading a section through CreateNewElement. Code can add,
 * remove, clear or replace entries by position.
 */
namespace Galbenia.Web.Configuration
{
	using System.Configuration;

	public class PathCollection : ConfigurationElementCollection
	{
		#region Public Properties
		/// <summary>
		/// 返回本类型当中所包含的属性
		/// </summary>
		protected override ConfigurationPropertyCollection Properties
		{
			get {return _properties;}
		}
		public PathInfo this[int index]
		{
            get { return (PathInfo)BaseGet(index); }
			set
			{
				// Any existing element at the index is removed before inserting, so the new one
				// takes its position.
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
                BaseAdd(index, value);
			}
		}
		#endregion

		#region Public Methods

		public void Add(PathInfo subPath)
		{
			BaseAdd(subPath);
        }
		public void Remove(PathInfo subPath)
		{
            // Removes by the element's Name key, not by reference.
            BaseRemove(GetElementKey(subPath));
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
			return new PathInfo();
		}
		/// <summary>
		/// 获得子节点的关键字
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			// The key is Name, so entries with the same Name count as the same entry for Remove.
			return ((PathInfo) element).Name;
        }
		/// <summary>
		/// Empty, because the collection itself has no attributes, only child elements.
		/// </summary>
		private static ConfigurationPropertyCollection _properties = new ConfigurationPropertyCollection();
		#endregion
	}
}
