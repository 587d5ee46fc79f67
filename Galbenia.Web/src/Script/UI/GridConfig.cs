/*
 * Loads and saves grid configuration through one provider: the registered one if
 * RegisterStoreProvider was called, otherwise a JSON file store created on first use.
 */
using System;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 表格的用户配置（列宽、列顺序、每页行数……）。默认按登录用户保存为 JSON 文件；
	/// 产品可在启动时用 RegisterStoreProvider 换成自己的存储。
	/// </summary>
	public static class GridConfig
	{
		private static IGridConfigStoreProvider storeProvider;

		public static void RegisterStoreProvider(IGridConfigStoreProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			storeProvider = provider;
		}

		private static IGridConfigStoreProvider StoreProvider
		{
			get
			{
				// The default is created lazily, so a provider registered before the first load or
				// save means the default is never built; a later registration replaces whichever
				// provider is in use for subsequent calls.
				if (storeProvider == null)
					storeProvider = new GridConfigJsonFileStore(Settings.ProfileKeySessionVarName, LoginPageInfo.SessionVarName);
				return storeProvider;
			}
		}

		public static GridConfigData LoadData(string gridId)
		{
			return StoreProvider.LoadData(gridId);
		}

		public static void SaveData(string gridId, GridConfigData data)
		{
			StoreProvider.SaveData(gridId, data);
		}
	}
}
