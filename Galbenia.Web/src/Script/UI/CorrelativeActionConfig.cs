/*
 * Saves a user's correlative-action configuration. The object's "elementId" value becomes the
 * storage key, and the whole object is stored under it in a store fixed to the "correlativeAction"
 * kind.
 */
using System;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 关联操作的用户配置，按登录用户保存为 JSON 文件（配置种类 "correlativeAction"）。
	/// 保存的数据以其中的 "elementId" 为键。
	/// </summary>
	public static class CorrelativeActionConfig
	{
		private const string ElementIdKey = "elementId";
		private static readonly IUIConfigStoreProvider store = new UIConfigJsonFileStore("correlativeAction");

		public static void SaveData(IHashObject data)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			string elementId = data.GetValue<string>(ElementIdKey);
			// Null and empty ids are both rejected before anything is stored.
			if (string.IsNullOrEmpty(elementId))
				throw new ArgumentException("关联操作配置中缺少 elementId", "data");
			store.SaveData(elementId, data);
		}
	}
}
