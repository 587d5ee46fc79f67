namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// Menu 的用户配置，按登录用户保存为 JSON 文件（配置种类 "menu"）。
	/// </summary>
	public static class MenuConfig
	{
		private static readonly IUIConfigStoreProvider store = new MenuConfigJsonFileStore();

		public static object LoadData(string elementId)
		{
			return store.LoadData(elementId);
		}

		/// <summary>
		/// Null data deletes the saved configuration.
		/// </summary>
		public static void SaveData(string elementId, object data)
		{
			store.SaveData(elementId, data);
		}
	}
}
