/*
 * Stores selector state per element in a JSON file store. The key is read from the state's own
 * elementId entry, so saving needs no separate id argument.
 */
using System;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 选择器的状态（页号、选中行、上级节点……），按登录用户保存为 JSON 文件（配置种类 "selector"）。
	/// 保存的数据以其中的 "elementId" 为键。
	/// </summary>
	public static class SelectorConfig
	{
		private const string ElementIdKey = "elementId";
		private static readonly SelectorConfigJsonFileStore store = new SelectorConfigJsonFileStore();

		public static IHashObject LoadData(string elementId)
		{
			// Stored data that is not an IHashObject comes back as null.
			return store.LoadData(elementId) as IHashObject;
		}

		public static void SaveData(IHashObject data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			string elementId = data.GetValue<string>(ElementIdKey);
			if (string.IsNullOrEmpty(elementId))
				throw new ArgumentException("选择器状态中缺少 elementId", "data");
			store.SaveData(elementId, data);
		}

		public static void RemoveData(string elementId)
		{
			// Removal is done as a save of null data.
			store.SaveData(elementId, null);
		}
	}
}
