namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// Form 的用户配置，按登录用户保存为 JSON 文件（配置种类 "form"）。
	/// </summary>
	public static class FormConfig
	{
		private static readonly IUIConfigStoreProvider store = new FormConfigJsonFileStore();

		public static IHashObject LoadData(string elementId)
		{
			return store.LoadData(elementId) as IHashObject;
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
