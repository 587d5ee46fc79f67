namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// Panel 的用户配置，按登录用户保存为 JSON 文件（配置种类 "panel"）。
	/// </summary>
	public static class PanelConfig
	{
		private static readonly IUIConfigStoreProvider store = new PanelConfigJsonFileStore();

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
