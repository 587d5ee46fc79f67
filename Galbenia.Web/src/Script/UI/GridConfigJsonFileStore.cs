/*
 * Stores grid settings under the grid kind, with extra steps for configs whose CustomConfig value
 * is true. Before saving, an IGridConfigBeforeSaveData implementation can adjust them. After
 * loading, ColumnsWidth is added if absent before IGridConfigAfterLoadData runs. BandColumnsWidth
 * is stripped from any data before it is written.
 */
using System.Collections.Generic;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.UI
{
	public class GridConfigJsonFileStore : UIConfigJsonFileStoreBase, IGridConfigStoreProvider
	{
		internal const string ConfigKind = "grid";

		private const string cBandColumnsWidth = "BandColumnsWidth";
		private const string cCustomConfig = "CustomConfig";
		private const string cColumnsWisth = "ColumnsWidth";

		public GridConfigJsonFileStore(string userIdSessionVarName)
			: base(userIdSessionVarName)
		{
		}

		public GridConfigJsonFileStore(string profileKeySessionVarName, string userIdSessionVarName)
			: base(profileKeySessionVarName, userIdSessionVarName)
		{
		}

		protected override string GetConfigKind()
		{
			return ConfigKind;
		}

		public virtual void SaveData(string gridId, GridConfigData data)
		{
			if (IsCustomConfig(data) && this is IGridConfigBeforeSaveData)
			{
				(this as IGridConfigBeforeSaveData).BeforeSaveData(gridId, data);
			}
			// Removed from the caller's own object, so it is gone from the in-memory data and from
			// the cache as well.
			if (data != null && data.ContainsKey(cBandColumnsWidth)) data.Remove(cBandColumnsWidth);
			base.SaveData(gridId, data);
		}

		public virtual GridConfigData LoadData(string gridId)
		{
			var data = LoadData<GridConfigData>(gridId);
			if (IsCustomConfig(data) && this is IGridConfigAfterLoadData)
			{
				// Guarantees the hook a ColumnsWidth entry to fill.
				if (!data.ContainsKey(cColumnsWisth))
				{
					var columnsWidth = new HashObject() as IHashObject;
					data.Add(cColumnsWisth, columnsWidth);
				}
				(this as IGridConfigAfterLoadData).AfterLoadData(gridId, data);
			}
			return data;
		}

		private bool IsCustomConfig(object data)
		{
			return data != null && data is IHashObject && (data as IHashObject).GetValue<bool>(cCustomConfig);
		}
	}
}
