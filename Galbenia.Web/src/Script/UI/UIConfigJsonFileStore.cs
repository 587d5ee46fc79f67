/*
 * Persists per-element UI settings as JSON files and keeps parsed objects in the shared cache,
 * with subclasses naming the config kind. GetConfigFilename resolves the kind, profile and user
 * from session on every call, so one store instance serves every user. For the kinds in selfList,
 * SaveData also pushes data to Settings.CustomConfigStoreProvider. LoadData merges that provider's
 * content over the file data before caching. UIConfigJsonFileStore is the concrete store, with its
 * kind fixed at construction; it passes the login session variable as the user key unless
 * saveByUser is false.
 */
namespace Galbenia.Web.Script.UI
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;

	using Galbenia.Web;
	using Galbenia.Logging;
	using Galbenia.Web.Ajax;
	using Galbenia.Web.Common;

	/// <summary>
	/// Base for per-user JSON config stores. Files live under the application's data folder, and
	/// parsed objects are cached in a process-wide synchronized table keyed by config kind, profile,
	/// user and element id.
	/// </summary>
	public abstract class UIConfigJsonFileStoreBase
	{
		private const string ConstDynamicColumns = "DynamicColumns";
		/// <summary>
		/// Static, so every store instance and every request share this cache. The kind is part of
		/// the key, so two kinds using the same element id keep separate slots.
		/// </summary>
		private static readonly Hashtable cache = Hashtable.Synchronized(new Hashtable());
		private string userIdSessionVarName = null;
		private string profileKeySessionVarName = null;
		/// <summary>
		/// Kinds whose data is also sent to, and merged back from, the custom config provider.
		/// </summary>
		private List<string> selfList = new List<string>() { "BaseInfo", "grid", "form" };

		public UIConfigJsonFileStoreBase(string userIdSessionVarName)
		{
			this.userIdSessionVarName = userIdSessionVarName;
		}

		public UIConfigJsonFileStoreBase(string profileKeySessionVarName, string userIdSessionVarName)
			: this(userIdSessionVarName)
		{
			this.profileKeySessionVarName = profileKeySessionVarName;
		}

		protected abstract string GetConfigKind();

		#region 保存用户配置数据

		public void SaveData(string elementId, object data)
		{
			string cacheId;
			string configFilename = GetConfigFilename(elementId, out cacheId);
			var configKind = GetConfigKind();
			if (selfList.Contains(GetConfigKind()))
			{
				// Clones the data and strips every other key, so the provider receives only
				// DynamicColumns while the file below still gets the full data.
				if (data is IHashObject && ((IHashObject)data).ContainsKey(ConstDynamicColumns))
				{
					IHashObject dataCopy = ((IHashObject)data).Clone();
					foreach (var key in ((IHashObject)data).Keys)
					{
						if (key != ConstDynamicColumns)
						{
							dataCopy.Remove(key);
						}
					}
					SaveSelfData(elementId, cacheId, dataCopy);
				}
				else if (configKind != GridConfigJsonFileStore.ConfigKind)
				{
					SaveSelfData(elementId, cacheId, data);
				}
			}

			// Null means reset: the file, the provider entry (when a provider exists) and the
			// cache slot are all cleared.
			if (data == null)
			{
				if (File.Exists(configFilename))
				{
					File.Delete(configFilename);
				}
				if (Settings.CustomConfigStoreProvider != null)
				{
					Settings.CustomConfigStoreProvider.DeleteData(GetSelfConfigData(elementId));
				}
				cache[cacheId] = null;
			}
			else
			{
				string json = JavaScriptSerializer.SerializeInternal(data);
				var dir = Path.GetDirectoryName(configFilename);
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}

				using (StreamWriter writer = new StreamWriter(configFilename))
				{
					writer.Write(json);
				}
				// Caches the caller's object itself, so later changes to it are seen by cache
				// readers without another save.
				cache[cacheId] = data;
			}
		}

		internal static void ClearCache()
		{
			cache.Clear();
		}

		#endregion

		private void SaveSelfData(string elementId, string cacheId, object data)
		{
			if (Settings.CustomConfigStoreProvider == null || data == null)
			{
				return;
			}
			var customConfigData = GetSelfConfigData(elementId);
			customConfigData.Content = JavaScriptSerializer.SerializeInternal(data);
			Settings.CustomConfigStoreProvider.SaveData(elementId, customConfigData);
		}

		private CustomConfigData GetSelfConfigData(string elementId)
		{
			return new CustomConfigData
			{
				ConfigKind = GetConfigKind(),
				Profile = InternalUtils.GetSessionVarStr(profileKeySessionVarName),
				UserId = InternalUtils.GetSessionVarStr(userIdSessionVarName),
				ElementId = elementId
			};
		}

		#region 读取用户配置数据

		public object LoadData(string elementId)
		{
			return LoadData<object>(elementId);
		}

		public T LoadData<T>(string elementId)
		{
			string cacheId;
			var configFilename = GetConfigFilename(elementId, out cacheId);

			if (File.Exists(configFilename))
			{
				T data = (T)cache[cacheId];
				if (data == null)
				{
					string json = null;
					try
					{
						json = File.ReadAllText(configFilename);
					}
					catch (Exception ex)
					{
						Log.Error("读取文件失败，下次重试：" + configFilename, ex);
						// A read failure is not cached, so the next call retries the file.
						return default(T);
					}
					try
					{
						data = JavaScriptSerializer.CreateInstance().Deserialize<T>(json);
					}
					catch (Exception ex)
					{
						// An unparsable file is deleted so the same failure does not repeat; the
						// caller gets default(T).
						try
						{
							File.Delete(configFilename);
						}
						catch(Exception ex1)
						{
							Log.Error("删除文件失败：" + configFilename, ex1);
						}
						Log.Error("读取文件内容失败，文件已删除。" + configFilename + "\r\n“" + json + "”", ex);
						return default(T);
					}
					// Provider content is merged before the object is cached, so cache readers see
					// the merged result.
					LoadData<T>(elementId, cacheId, data);
					cache[cacheId] = data;
				}
				return data;
			}
			else
			{
				// Without a file the cache may still hold data. On a miss the provider merge may
				// create and cache a new object, so the cache is read again rather than returning
				// the local variable.
				T data = (T)cache[cacheId];
				if (data == null)
				{
					LoadData<T>(elementId, cacheId, data);
				}
				if (cache[cacheId] != null)
				{
					return (T)cache[cacheId];
				}
				else
				{
					return default(T);
				}
			}
		}

		private void LoadData<T>(string elementId, string cacheId, T data)
		{
			// Merging needs a self kind, a null or IHashObject target, a provider and a provider
			// entry; otherwise the target is left as is.
			if (!selfList.Contains(GetConfigKind()))
			{
				return;
			}
			if (data != null && !(data is IHashObject))
			{
				return;
			}
			if (Settings.CustomConfigStoreProvider == null)
			{
				return;
			}
			var customConfigData = Settings.CustomConfigStoreProvider.LoadData(elementId);
			if (customConfigData == null)
			{
				return;
			}
			var newData = JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(customConfigData.Content);
			IHashObject dataCache;
			if (data == null)
			{
				// With no file data the merge target is new: a GridConfigData for grid entries so
				// its typed accessors work, otherwise a plain HashObject. It is cached here
				// because the caller holds only null.
				if (customConfigData.ConfigKind == GridConfigJsonFileStore.ConfigKind)
				{
					dataCache = new GridConfigData();
				}
				else
				{
					dataCache = new HashObject();
				}
				cache[cacheId] = dataCache;
			}
			else
			{
				dataCache = (IHashObject)data;
			}
			// Provider values win; e.g. file {PageSize: 20} merged with provider {PageSize: 50,
			// DynamicColumns: [...]} gives PageSize 50 plus DynamicColumns.
			foreach (string configKey in newData.Keys)
			{
				if (dataCache.ContainsKey(configKey))
				{
					dataCache[configKey] = newData[configKey];
					continue;
				}
				dataCache.Add(configKey, newData[configKey]);
			}
		}

		#endregion

		protected internal string GetConfigFilename(string elementId, out string cacheId)
		{
			var configKind = GetConfigKind();
			var profileKey = InternalUtils.GetSessionVarStr(profileKeySessionVarName);
			var userId = InternalUtils.GetSessionVarStr(userIdSessionVarName);
			return GetConfigFilename(configKind, profileKey, userId, elementId, out cacheId);
		}

		internal static string GetConfigFilename(string configKind, string profileKey, string userId, string elementId, out string cacheId)
		{
			string configFilename;
			configFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"data\" + configKind);

			string profileIdPrefix = null;
			var profileId = InternalUtils.GetProfileId(profileKey);
			if (!string.IsNullOrEmpty(profileId))
			{
				profileIdPrefix = profileId + "_";
				configFilename += "_" + profileId;
			}
			cacheId = elementId;
			string userIdPrefix = null;
			if (!string.IsNullOrEmpty(userId))
			{
				userIdPrefix = userId + "_";
				configFilename = Path.Combine(configFilename, userId);
			}
			cacheId = configKind + "|" + profileIdPrefix + userIdPrefix + elementId;
			var configDir = configFilename;
			configFilename = Path.Combine(configDir, elementId + ".config");
			// Rejects element ids whose resolved path leaves the config directory, such as ones
			// with .. segments.
			if (!IsInsideFolder(configDir, configFilename))
			{
				throw new ArgumentException("elementId");
			}
			return configFilename;
		}

		private static bool IsInsideFolder(string folder, string path)
		{
			// The trailing separator stops a sibling folder such as u70 from matching u7; the
			// comparison ignores case.
			string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
		}
	}

	public class UIConfigJsonFileStore : UIConfigJsonFileStoreBase, IUIConfigStoreProvider
	{
		string configKind;
		public UIConfigJsonFileStore(string configKind)
			: this(configKind, true)
		{
		}

		public UIConfigJsonFileStore(string configKind, bool saveByUser)
			: base(Settings.ProfileKeySessionVarName, saveByUser ? LoginPageInfo.SessionVarName : null)
		{
			if (string.IsNullOrEmpty(configKind))
			{
				throw new ArgumentNullException("configKind");
			}
			this.configKind = configKind;
		}

		public void SaveData(string elementId, object data)
		{
			base.SaveData(elementId, data);
		}

		public object LoadData(string elementId)
		{
			return base.LoadData(elementId);
		}

		protected override string GetConfigKind()
		{
			return configKind;
		}
	}
}
