using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using System.Xml;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using Galbenia.Web.Common;
using Galbenia.Web.Handlers;
using Newtonsoft.Json;
using Galbenia.Web.UI;
using System.Text.RegularExpressions;
using Galbenia.Web.Script.Actions;
using Galbenia.Web.Ajax;
using System.Collections;
using Galbenia.Web.Script.UI;
using System.Web;

namespace Galbenia.Web.Script
{
	public class GspxResolveHandler
	{
		#region 缓存对象
		/// <summary>
		/// Result of parsing one gspx page. It holds the grid and list-view descriptors read from
		/// the page's attributes, the resolved file path, and the whole XML tree serialized to
		/// JSON. When a page is cached, these same objects are reused by every later request for
		/// that controller.
		/// </summary>
		internal class GspxCache
		{
			public List<GridStruct> GridList;
			public List<ListViewStruct> ListViewList;
			public GspxCache()
			{
				GridList = new List<GridStruct>();
				ListViewList = new List<ListViewStruct>();
			}

			private string _path;
			public string Path
			{
				get { return _path; }
				set { _path = value; }
			}

			private string _cache;
			/// <summary>
			/// gspx文件解析后的json对象
			/// </summary>
			public string Cache
			{
				get { return _cache; }
				set { _cache = value; }
			}
		}

		/// <summary>
		/// Everything GetGspx builds for one page. It holds the parsed cache, a flag for
		/// soft-keyboard password fields, and the chart and scheduler parameters. Chart parameters
		/// are keyed by the SID attribute that was written into the document. GetGspxCache later
		/// copies them into the session under those same keys.
		/// </summary>
		internal class GspxItem
		{
			public GspxItem(GspxCache cache, bool hasSoftKeyboardPasswordEdit)
			{
				this.GspxCache = cache;
				this.HasSoftKeyboardPasswordEdit = hasSoftKeyboardPasswordEdit;
				FlashChartSessionKeys = new Dictionary<string, FlashChartParams>();
				ChartSessionKeys = new Dictionary<string, ChartParams>();
				SchedulerDataSource = new List<SchedulerParams>();
			}


			private GspxCache _gspxCache;
			public GspxCache GspxCache
			{
				get { return _gspxCache; }
				private set { _gspxCache = value; }
			}

			private Dictionary<string, FlashChartParams> _flashChartSessionKeys;
			public Dictionary<string, FlashChartParams> FlashChartSessionKeys
			{
				get { return _flashChartSessionKeys; }
				set { _flashChartSessionKeys = value; }
			}

			private Dictionary<string, ChartParams> _chartSessionKeys;
			public Dictionary<string, ChartParams> ChartSessionKeys
			{
				get { return _chartSessionKeys; }
				set { _chartSessionKeys = value; }
			}

			private List<SchedulerParams> _schedulerDataSource;
			public List<SchedulerParams> SchedulerDataSource
			{
				get { return _schedulerDataSource; }
				set { _schedulerDataSource = value; }
			}

			private bool _hasSoftKeyboardPasswordEdit;
			public bool HasSoftKeyboardPasswordEdit
			{
				get { return _hasSoftKeyboardPasswordEdit; }
				private set { _hasSoftKeyboardPasswordEdit = value; }
			}
		}

		/// <summary>
		/// The date range and context-data name for a Scheduler whose DataSource is written as
		/// "${name}". BindSchedulerSession uses it to load the schedule data on each request.
		/// </summary>
		internal class SchedulerParams
		{
			DateTime _startTime;
			DateTime _endTime;
			string _dataSource;

			public DateTime StartDateTime
			{
				get { return this._startTime; }
				set { this._startTime = value; }
			}

			public DateTime EndDateTime
			{
				get { return this._endTime; }
				set { this._endTime = value; }
			}

			public string DataSource
			{
				get { return this._dataSource; }
				set { this._dataSource = value; }
			}
		}
		#endregion

		#region 分析gspx文件的方法
		/// <summary>
		/// Guards both the lookup and the insert on GspxItems, because a plain Dictionary is not
		/// safe for a read that runs alongside a write.
		/// </summary>
		static readonly object gspxCacheLock = new object();

		/// <summary>
		/// Parsed pages keyed by controller name. Only entries added by GetGspx live here, and
		/// nothing in this class ever removes one.
		/// </summary>
		static Dictionary<string, GspxItem> GspxItems = new Dictionary<string, GspxItem>();

		/// <summary>
		/// 从gspx文件中获取 与页面逻辑相关的页面
		/// </summary>
		/// <param name="scriptContext">会将对象方法，绑定数据集进ScriptContext</param>
		static GspxItem GetGspx(bool isLocal, string controlerName, string assemblyName, string pageName, ScriptContext scriptContext)
		{
			// gspxItem stays null only until a cached entry is found or a new one is built. Either
			// way, the caller always gets a non-null item or an exception.
			GspxItem gspxItem = null;
			bool found;
			// The first lookup holds the lock only briefly, so cache hits don't wait on another
			// thread that is parsing a page.
			lock (gspxCacheLock)
				found = GspxItems.TryGetValue(controlerName, out gspxItem);
			if (!found)
			{
				// The second check inside the lock stops two threads that both missed from parsing
				// the same page and adding the same key twice, which would throw on Add.
				lock (gspxCacheLock)
				{
					//双检锁
					if (!GspxItems.TryGetValue(controlerName, out gspxItem))
					{
						//创建文件流
						Stream fileStream = null;
						string path = "";
						if (isLocal)
						{
							path = Galbenia.Web.Handlers.ResourceHandler.GetLocalFilePath(assemblyName, pageName);
							// A relative local path is resolved against the application base
							// directory, not against the process working directory.
							path = Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
							fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
						}
						else
						{
							// In the non-local branch, the file is read from an embedded resource
							// of the named assembly. The resolved path comes back through the out
							// parameter and is stored in GspxCache.Path.
							Assembly resource = Galbenia.Web.Handlers.ResourceHandler.GetAssembly(assemblyName);
							fileStream = ResourceHandler.LoadResourceStream(resource, assemblyName, pageName, out path);
						}

						// Disposing the reader also closes the stream. The outer using makes sure
						// the stream is still closed if the reader constructor throws.
						using (fileStream)
						using (StreamReader gspxStreamReader = new StreamReader(fileStream, Encoding.GetEncoding("gb2312")))
						{
							string gspxContent = gspxStreamReader.ReadToEnd();

							//去除gspx页面中的所有 &nbsp;（XmlReader分析xml时在解析 &nbsp; 时非常的慢）
							StringBuilder gspxBuffer = new StringBuilder();
							// The pattern allows spaces before the semicolon. Each match is
							// replaced by one space while the text between matches is copied as
							// is. For example, "a&nbsp;b&nbsp  ;c" becomes "a b c".
							Regex nonRegex = new Regex("&nbsp *;");
							MatchCollection macthCollection = nonRegex.Matches(gspxContent);
							int tempMatchIndex = 0;
							foreach (Match match in macthCollection)
							{
								gspxBuffer.Append(gspxContent.Substring(tempMatchIndex, match.Index - tempMatchIndex) + " ");
								tempMatchIndex = match.Index + match.Length;
							}
							// This appends the tail after the last match. When there are no
							// matches, tempMatchIndex is still 0, so the whole content is copied
							// unchanged.
							gspxBuffer.Append(gspxContent.Substring(tempMatchIndex));

							// Comments are dropped while reading. They never reach the JSON tree,
							// and they don't count as top-level nodes when the root is picked
							// below.
							XmlReaderSettings settings = new XmlReaderSettings();
							settings.IgnoreComments = true;

							//解析gspx文件，设置gspx cache
							StringReader strReader = new StringReader(gspxBuffer.ToString());
							XmlReader xmlReader = XmlReader.Create(strReader, settings);
							XmlDocument document = new XmlDocument();
							document.Load(xmlReader);

							//gspx中有关客户端Grid的信息分析以及初始化
							GspxCache gspx = GetXmlNodeGrid(path, document, scriptContext);

							//listView的信息分析与初始化
							GetXmlNodeListView(gspx, document, scriptContext);

							//密码输入框软键盘
							bool hasSoftKeyboardPasswordEdit = GetXmlNodePasswordEdit(document);

							// GspxItem is built before the chart passes because those passes fill
							// its dictionaries. They also change the document itself, so they must
							// run before AnalysisXml serializes it.
							gspxItem = new GspxItem(gspx, hasSoftKeyboardPasswordEdit);

							//flash chart的信息分析
							GetXmlNodeFlashChart(document, gspxItem.FlashChartSessionKeys);

							//chart的信息分析
							GetXmlNodeChart(document, gspxItem.ChartSessionKeys);

							//Scheduler的信息分析
							// A scheduler without a fixed date shows the day of the request, so such a page is not kept.
							bool showsToday = document.GetElementsByTagName("Scheduler").Cast<XmlNode>().Any(n => n.Attributes["SelectedDate"] == null);
							// This must come after showsToday is computed. GetXmlNodeScheduler
							// writes a SelectedDate attribute onto every Scheduler that lacks one,
							// which would otherwise make every scheduler look fixed.
							GetXmlNodeScheduler(document, gspxItem.SchedulerDataSource, scriptContext);

							//分析整个gspx的xml文档结构
							XmlNode rootNode = document.ChildNodes[1];
							// Document child index 1 is taken as the root. This expects exactly
							// one top-level node, such as an XML declaration, before the page
							// element.
							XmlItem gspxNode = AnalysisXml(rootNode);

							// The JSON reflects the edited document. It includes the added SID,
							// SelectedDate and Mode attributes, and it lacks the attributes that
							// GetValueAndRemoveNode stripped.
							gspxContent = JsonConvert.SerializeObject(gspxNode);
							gspx.Cache = gspxContent;

							// Local requests and pages showing today's date are rebuilt on every
							// call. That means each call re-reads the file and gets fresh SID
							// keys.
							if (!isLocal && !showsToday)
								GspxItems.Add(controlerName, gspxItem);
						}
					}
				}
			}
			return gspxItem;
		}

		/// <summary>
		/// 分析gspx中Grid节点
		/// </summary>
		/// <param name="filePath">gspx文件完整路径</param>
		/// <param name="document">gspx xml</param>
		static GspxCache GetXmlNodeGrid(string filePath, XmlDocument document, ScriptContext scriptContext)
		{
			// Each Grid element becomes a GridStruct. GetElementsByTagName searches the whole
			// document, so nested grids are included in document order.
			XmlNodeList nodes = document.GetElementsByTagName("Grid");
			GspxCache gspx = new GspxCache();
			foreach (XmlNode item in nodes)
			{
				GridStruct grid = new GridStruct();
				grid.Context = scriptContext;
				// Every attribute is copied through the string indexer before Init runs. This lets
				// Init see the complete set of attributes.
				foreach (XmlAttribute attribute in item.Attributes)
				{
					grid[attribute.Name] = attribute.Value;
				}
				grid.Init();
				gspx.GridList.Add(grid);
			}
			// The path is set even when the page has no Grid. In that case GridList stays empty.
			gspx.Path = filePath;
			return gspx;
		}

		/// <summary>
		/// 分析gspx中ListView节点
		/// </summary>
		/// <param name="cache">GspxCache</param>
		/// <param name="document">gspx xml</param>
		static void GetXmlNodeListView(GspxCache cache, XmlDocument document, ScriptContext scriptContext)
		{
			XmlNodeList nodes = document.GetElementsByTagName("ListView");
			foreach (XmlNode item in nodes)
			{
				// The same copy-then-Init pattern as grids. The results are added to the cache
				// created by GetXmlNodeGrid, so this call must follow it.
				ListViewStruct listview = new ListViewStruct();
				listview.Context = scriptContext;
				foreach (XmlAttribute attribute in item.Attributes)
				{
					listview[attribute.Name] = attribute.Value;
				}
				listview.Init();
				cache.ListViewList.Add(listview);
			}
		}

		/// <summary>
		/// 分析gspx中PasswordEdit节点
		/// </summary>
		/// <returns>是否存在软键盘</returns>
		static bool GetXmlNodePasswordEdit(XmlDocument document)
		{
			// With no PasswordEdit elements, the loop never runs and the method returns false.
			XmlNodeList nodes = document.GetElementsByTagName("PasswordEdit");
			bool allowSoftKeyboard = false;
			foreach (XmlNode item in nodes)
			{
				if (item.Attributes["AllowSoftKeyboard"] == null)
					continue;

				// TryParse overwrites allowSoftKeyboard on each attempt, but the loop breaks on
				// the first true. So the result is true exactly when some element parses to true.
				// "True" and "true" both count; "1" does not.
				if (bool.TryParse(item.Attributes["AllowSoftKeyboard"].Value, out allowSoftKeyboard) && allowSoftKeyboard)
				{
					break;
				}
			}
			return allowSoftKeyboard;
		}

		/// <summary>
		/// 获取 FlashChart 节点的数据
		/// </summary>
		static void GetXmlNodeFlashChart(XmlDocument document, Dictionary<string, FlashChartParams> flashSessionKeys)
		{
			XmlNodeList nodes = document.GetElementsByTagName("FlashChart");

			for (int i = 0; i < nodes.Count; i++)
			{
				XmlNode node = nodes[i];

				// Attributes read with GetValue stay in the JSON sent to the client. Those read
				// with GetValueAndRemoveNode exist only in these server-side params.
				FlashChartParams flashChartParams = new FlashChartParams();
				flashChartParams.Mode = GetValue<ChartMode>(node, "Mode", ChartMode.Bar);
				flashChartParams.Title = GetValue<string>(node, "Title");
				flashChartParams.DecimalScale = GetValue<int>(node, "DecimalScale", 4);
				flashChartParams.RotateX = GetValueAndRemoveNode<int>(node, "RotateX");
				flashChartParams.ShowPieLabel = GetValue<bool>(node, "ShowPieLabel", true);
				flashChartParams.PieRadius = GetValueAndRemoveNode<int>(node, "PieRadius");
				flashChartParams.PieTip = GetValueAndRemoveNode<string>(node, "PieTip");
				flashChartParams.BarStyle = GetValue<BarStyle>(node, "BarStyle", BarStyle.Glass);
				flashChartParams.BarColor = GetValueAndRemoveNode<string>(node, "BarColor");
				flashChartParams.CurveWidth = GetValueAndRemoveNode<int>(node, "CurveWidth", 1);
				flashChartParams.DataFile = GetValue<string>(node, "DataFile");
				flashChartParams.TemplateFile = GetValueAndRemoveNode<string>(node, "TemplateFile");
				flashChartParams.DataSourceField = GetValue<string>(node, "DataSource");

				// Each FlashChart gets a new key. Two charts on one page therefore never share a
				// dictionary entry, and the same key is written into the node as SID.
				string cuidKey = Cuid.NewCuid().ToString();

				flashSessionKeys.Add(cuidKey, flashChartParams);

				XmlAttribute attribute = node.OwnerDocument.CreateAttribute("SID");
				attribute.Value = cuidKey;
				node.Attributes.Append(attribute);
			}
		}

		/// <summary>
		/// 获取 Chart 节点的数据
		/// </summary>
		static void GetXmlNodeChart(XmlDocument document, Dictionary<string, ChartParams> chartSessionKeys)
		{
			XmlNodeList nodes = document.GetElementsByTagName("Chart");

			for (int i = 0; i < nodes.Count; i++)
			{
				XmlNode node = nodes[i];

				ChartParams chartParams = new ChartParams();
				chartParams.Mode = GetValue<ChartMode>(node, "Mode", ChartMode.Bar);
				// Chart strips more attributes than FlashChart does. Title and DecimalScale are
				// removed here but kept for FlashChart. Mode, PieLabelType, Width, Height and
				// IsValueVisible stay visible to the client.
				chartParams.Title = GetValueAndRemoveNode<string>(node, "Title");
				chartParams.DecimalScale = GetValueAndRemoveNode<int>(node, "DecimalScale", 4);
				chartParams.IsGradientColor = GetValueAndRemoveNode<bool>(node, "IsGradientColor", true);
				chartParams.legendPos = GetValueAndRemoveNode<ChartLegendPos>(node, "LegendPos", ChartLegendPos.Top);
				chartParams.pieLabelType = GetValue<ZedGraph.PieLabelType>(node, "PieLabelType", ZedGraph.PieLabelType.Value);
				chartParams.LabelDetailFontName = GetValueAndRemoveNode<string>(node, "LabelDetailFontName");
				chartParams.LegendFontName = GetValueAndRemoveNode<string>(node, "LegendFontName");
				chartParams.LabelDetailFontSize = GetValueAndRemoveNode<int>(node, "LabelDetailFontSize", 12);
				chartParams.LegendFontSize = GetValueAndRemoveNode<int>(node, "LegendFontSize", 12);
				chartParams.AxisXTitle = GetValueAndRemoveNode<string>(node, "AxisXTitle", "X坐标");
				chartParams.AxisYTitle = GetValueAndRemoveNode<string>(node, "AxisYTitle", "Y坐标");
				// The colour defaults are strings passed through ChartCommon.ToColor, just like
				// values given in the page.
				chartParams.Color = ChartCommon.ToColor(GetValueAndRemoveNode<string>(node, "Color", string.Format("#{0}", System.Drawing.Color.FromArgb(200, 200, 255).Name)));
				chartParams.LegendColor = ChartCommon.ToColor(GetValueAndRemoveNode<string>(node, "LegendColor", System.Drawing.Color.White.ToString()));
				chartParams.PanelColor = ChartCommon.ToColor(GetValueAndRemoveNode<string>(node, "PanelColor", System.Drawing.Color.LightGoldenrodYellow.ToString()));
				chartParams.SavedWidth = GetValue<int>(node, "Width");
				chartParams.SavedHeight = GetValue<int>(node, "Height");

				// IsValueVisible overrides PieLabelType. When it is absent or true, a PieLabelType
				// of None is raised to Value. When it is "false", the label type is forced to None
				// whatever the page set.
				if (GetValue<bool>(node, "IsValueVisible", true))
				{
					if (chartParams.pieLabelType == ZedGraph.PieLabelType.None)
					{
						chartParams.pieLabelType = ZedGraph.PieLabelType.Value;
					}
				}
				else
				{
					chartParams.pieLabelType = ZedGraph.PieLabelType.None;
				}

				// The raw "${name}" text is kept here. BindSession resolves it against the
				// request's variables.
				chartParams.DataSourceField = GetValueAndRemoveNode<string>(node, "DataSource");

				string cuidKey = Cuid.NewCuid().ToString();

				// The same SID scheme as FlashChart. BindSession later stores a per-session copy
				// under this exact key.
				chartSessionKeys.Add(cuidKey, chartParams);

				XmlAttribute attribute = node.OwnerDocument.CreateAttribute("SID");
				attribute.Value = cuidKey;
				node.Attributes.Append(attribute);
			}
		}

		/// <summary>
		/// 获取 Scheduler 节点的数据
		/// </summary>
		static void GetXmlNodeScheduler(XmlDocument document, List<SchedulerParams> schedulerParams, ScriptContext scriptContext)
		{
			XmlNodeList nodes = document.GetElementsByTagName("Scheduler");
			for (int i = 0; i < nodes.Count; i++)
			{
				XmlNode node = nodes[i];
				SchedulerMode mode = GetValue<SchedulerMode>(node, "Mode", SchedulerMode.Day);
				// A missing SelectedDate defaults to the moment of parsing. Such pages are kept
				// out of the cache, which is why showsToday exists.
				DateTime selectedDate = GetValue<DateTime>(node, "SelectedDate", DateTime.Now);
				string dataSource = GetValue<string>(node, "DataSource", "").Trim();

				// Writing the resolved Mode and date back only fills in missing attributes. It
				// lets the client see the same values the server used for the range.
				AddXmlNodeAttribute(node, "SelectedDate", selectedDate);
				AddXmlNodeAttribute(node, "Mode", mode);

				// Only a value of the form "${...}" binds data. A literal or empty DataSource
				// still gets its attributes filled in, but it adds no SchedulerParams.
				if (!(dataSource.IndexOf("${") == 0 && dataSource.EndsWith("}")))
					continue;

				// For example, "${tasks}" becomes "${tasks" after TrimEnd and "tasks" after
				// Substring(2).
				dataSource = dataSource.TrimEnd('}').Substring(2);

				// The name is checked against the context data of the request that triggers
				// parsing. A missing set throws instead of failing later in BindSchedulerSession.
				if (!scriptContext.ContextData.ContainsKey(dataSource))
					throw new Exception("未指定Scheduler数据集");

				DateTime selectedTime, endTime;

				// Scheduler works out the start and end of the period from the mode and the date.
				// For a cached page these stay fixed for every later request.
				Scheduler.CalculateBeginEndDateTime(mode, selectedDate, out selectedTime, out endTime);

				SchedulerParams item = new SchedulerParams();
				schedulerParams.Add(item);

				item.StartDateTime = selectedTime;
				item.EndDateTime = endTime;
				item.DataSource = dataSource;
			}
		}

		/// <summary>
		/// 给节点添加属性
		/// </summary>
		static void AddXmlNodeAttribute(XmlNode node, string attribute, object value)
		{
			// This never overwrites an attribute the page already set. A null value is skipped
			// rather than written as empty.
			XmlAttribute oldValue = node.Attributes[attribute];
			if (oldValue == null && value != null)
			{
				XmlAttribute newAttribute = node.OwnerDocument.CreateAttribute(attribute);
				newAttribute.Value = value.ToString();
				node.Attributes.Append(newAttribute);
			}
			return;
		}

		static T GetValueAndRemoveNode<T>(XmlNode node, string key, T defaultValue = default(T))
		{
			// The value is read before the attribute is removed, so the default applies only when
			// the attribute was absent.
			T result = GetValue<T>(node, key, defaultValue);
			XmlAttribute attribute = node.Attributes[key];
			if (attribute != null)
				node.Attributes.Remove(attribute);
			return result;
		}

		/// <summary>
		/// 获取节点属性数据
		/// </summary>
		static T GetValue<T>(XmlNode node, string key, T defaultValue = default(T))
		{
			// An absent attribute returns defaultValue. For example, DecimalScale missing gives 4.
			// A present but malformed value throws from Enum.Parse or Convert.ChangeType instead
			// of falling back to the default.
			XmlAttribute attribute = node.Attributes[key];
			if (attribute == null)
			{
				return defaultValue;
			}
			else if (typeof(T).IsEnum)
				return (T)Enum.Parse(typeof(T), attribute.Value);
			else
				return (T)Convert.ChangeType(attribute.Value, typeof(T));
		}

		/// <summary>
		/// 分析xml
		/// </summary>
		static XmlItem AnalysisXml(XmlNode node)
		{
			XmlItem nodeItem = new XmlItem(node);
			foreach (XmlNode xmlNode in node.ChildNodes)
			{
				XmlItem item = AnalysisXml(xmlNode);
				// Text and other "#"-named children don't become child items. Their Value is
				// stored on the parent, and with several such children the last one wins. For
				// example, <Label>Hi</Label> gives a Label item with Value "Hi" and no children.
				if (item.Name.StartsWith("#"))
				{
					nodeItem.Value = xmlNode.Value;
				}
				else
					nodeItem.Childs.Add(item);
			}
			return nodeItem;
		}
		#endregion

		/// <summary>
		/// 将gspx处理的缓存作为&lt;%捕获的buffer返回
		/// </summary>
		internal static void GetGspxCache(HttpResponse response, ScriptContext scriptContext, StringBuilder buffer)
		{
			//代表页面的Tag
			PageTag rootTag = new PageTag();
			// The PageTag is created fresh for each request and is its own Root. Cached grids and
			// list views are pointed at it in MakeGridContextData and MakeListViewContextData.
			rootTag.Context = scriptContext;
			rootTag.Root = rootTag;

			PageInfo pageInfo = scriptContext.PageInfo;
			// The scriptContext is passed so that a first parse can check Scheduler data sets
			// against this request's context data.
			GspxItem gspxItem = GetGspx(scriptContext.Request.IsLocal, pageInfo.ControllerName, pageInfo.AssemblyName, pageInfo.PageName, scriptContext);

			//绑定Scheduler部件的Session
			BindSchedulerSession(scriptContext, gspxItem.SchedulerDataSource);

			//解析<%指令以及 $表达式部分
			IHashObject variablesHashObject = GetContextVariables(scriptContext, rootTag, buffer, gspxItem.GspxCache);

			//绑定flashChart的Session
			BindSession(scriptContext, gspxItem.FlashChartSessionKeys, variablesHashObject);

			//绑定chart的Session
			BindSession(scriptContext, gspxItem.ChartSessionKeys, variablesHashObject);

			//合并Gspx信息
			DoPagePart("gspx", gspxItem.GspxCache.Cache, buffer);

			//跟页面相关的参数
			DoPagePart("pageId", rootTag.ID, buffer);
			DoPagePart("scriptIncludePage", pageInfo.GetScriptResourceUrl(""), buffer);
			DoPagePart("rootUrl", WebUtils.AppRootPath + pageInfo.RootPath, buffer);
			DoPagePart("version", ResourceHandler.GetAssemblyVersionTag(pageInfo.AssemblyName).ToString(), buffer);
			DoPagePart("scriptPath", pageInfo.ScriptPath, buffer);
			DoPagePart("convertUrl", scriptContext.ConvertUrl("~/"), buffer);
			DoPagePart("hasController", pageInfo.HasController.ToString(), buffer);
			DoPagePart("hasWebService", pageInfo.HasWebService.ToString(), buffer);
			DoPagePart("baseUrl", pageInfo.BaseUrl, buffer);
			// The soft keyboard is set up in the session only for pages that declared one. The
			// lastValue part is then emitted after it.
			if (gspxItem.HasSoftKeyboardPasswordEdit)
			{
				PasswordEdit.InitSoftKeyboard(scriptContext.Session);
				DoPagePart("lastValue", PasswordEdit.LastValue, buffer);
			}
			// The controllerName and webMethodBasePath parts are written only when the page has
			// both a web service and a controller.
			if (pageInfo.HasWebService && pageInfo.HasController)
			{
				DoPagePart("controllerName", pageInfo.ControllerName, buffer);
				DoPagePart("webMethodBasePath", pageInfo.WebMethodBasePath, buffer);
			}

			//报表打印设置
			string printSettings = JavaScriptSerializer.SerializeInternal(Report.GetInitData(scriptContext.Session));
			// This is always the last part appended. Grid, list-view and variable parts come
			// first, since GetContextVariables writes them before the gspx part.
			DoPagePart("reportSession", printSettings, buffer);
		}

		/// <summary>
		/// 将页面部分合并为最后的页面cache
		/// </summary>
		static void DoPagePart(string partName, string partValue, StringBuilder buffer)
		{
			//cache内容的构成：partValue.length|partName|partValue
			buffer.AppendFormat("{0}|{1}|{2}|", partValue.Length, partName, partValue);
		}


		/// <summary>
		/// flashChart的同步数据集的特殊处理
		/// </summary>
		static void BindSession(ScriptContext scriptContext, IDictionary items, IHashObject variablesHashObject)
		{
			// items is one of the cached SID dictionaries, so the keys match the SID attributes in
			// the cached JSON.
			foreach (string key in items.Keys)
			{
				// The cached params are shared by every session, so each session gets its own copy.
				ChartDataSourceParams chartParam = ((ChartDataSourceParams)items[key]).Copy();
				string dataSourceField = chartParam.DataSourceField;
				// The extraction assumes the "${name}" form. For example, "${sales}" gives
				// "sales". A name not found among the variables leaves DataSource unset on the
				// copy.
				if (!string.IsNullOrEmpty(dataSourceField) && dataSourceField.Trim().StartsWith("$") && dataSourceField.Length > 3)
				{
					//把$转换为变量
					string variables = dataSourceField.TrimEnd('}').Substring(2);
					if (variablesHashObject.ContainsKey(variables))
					{
						chartParam.DataSource = (ChartDataSourceBase)variablesHashObject[variables];
					}
				}
				// The session entry is overwritten on every request, so each page view rebinds its
				// charts to current data.
				scriptContext.Session[key] = chartParam;
			}

		}

		/// <summary>
		/// 绑定scheduler数据集
		/// </summary>
		/// <param name="scriptContext">ScriptContext</param>
		/// <param name="items">SchedulerParams集合</param>
		static void BindSchedulerSession(ScriptContext scriptContext, List<SchedulerParams> items)
		{
			foreach (SchedulerParams item in items)
			{
				// The ContextData entry must implement ISchedulerDatasource, or the cast throws.
				// The range is the one fixed when the page was parsed.
				object obj = Scheduler.GetScheduleData((ISchedulerDatasource)scriptContext.ContextData[item.DataSource], item.StartDateTime, item.EndDateTime); ;
				// The loaded schedule is stored in Variables under the same name as the source
				// data set.
				scriptContext.Variables[item.DataSource] = obj;
			}
		}


		/// <summary>
		/// 页面中&lt;%指令以及 $表达式部分
		/// </summary>
		/// <param name="pageTag">PageTag（包含所有变量的hashobject）</param>
		static IHashObject GetContextVariables(ScriptContext scriptContext, PageTag pageTag, StringBuilder buffer, GspxCache gspxCache)
		{
			// Grid and list-view paging replace entries in this same object. The serialized
			// "variables" part therefore holds first-page lists, not the full pager sources.
			IHashObject variablesHashObject = scriptContext.ContextData;

			//获取Grid相关变量
			MakeGridContextData(scriptContext, pageTag, buffer, gspxCache, variablesHashObject);

			//获取ListView相关变量
			MakeListViewContextData(scriptContext, pageTag, buffer, gspxCache, variablesHashObject);

			JavaScriptSerializer jss = JavaScriptSerializer.CreateInstance();
			DoPagePart("variables", jss.Serialize(variablesHashObject), buffer);
			return variablesHashObject;
		}

		/// <summary>
		/// 获取gspx文件中Grid配置对应数据集
		/// </summary>
		static void MakeGridContextData(ScriptContext scriptContext, PageTag pageTag, StringBuilder buffer, GspxCache gspxCache, IHashObject contextData)
		{
			//grid configuration data
			Dictionary<string, GridConfigData> gridConfigDatas = new Dictionary<string, GridConfigData>();
			//grid count datas
			Dictionary<string, int> gridItemCountDatas = new Dictionary<string, int>();
			//gridview columnExpands datas
			Dictionary<string, object> gridColumnExpandDatas = new Dictionary<string, object>();
			// GridStruct objects come from the cache, so Page and Context are reassigned on every
			// request before any per-request work.
			foreach (GridStruct grid in gspxCache.GridList)
			{
				grid.Page = pageTag;
				grid.Context = scriptContext;
				// Every grid adds its config, even without a data source. Two grids with the same
				// ID make Add throw.
				gridConfigDatas.Add(grid.ID, grid.GetGridConfigData());

				string dataSourceName = grid.DataSourceName;
				if (string.IsNullOrEmpty(dataSourceName))
					continue;

				object dataSource = scriptContext[dataSourceName];

				// The source is replaced only when the grid has a pager and the value is one of
				// the pager source types. Any other value is serialized as it is.
				if (dataSource != null && grid.Pager != PagerPosition.None && (dataSource is PagerDataSource || dataSource is IPagerDataColumnExpand || dataSource is IPagerDataColumnExpands))
				{
					//数据集替换成DataTable
					object replaceDataSource = DoInitPagerData(pageTag, gridItemCountDatas, grid, dataSource);

					object objectColumnExpands = PagerInfo.GetDataSourceColumnExpands(dataSource);
					gridColumnExpandDatas.Add(grid.ID, objectColumnExpands);

					// The value is removed before it is set again. The existing key is dropped
					// first, then the first-page list is stored under the same name.
					contextData.Remove(dataSourceName);
					contextData[dataSourceName] = replaceDataSource;
				}
			}

			JavaScriptSerializer jss = JavaScriptSerializer.CreateInstance();
			// Each part is written as length|name|value|. For example, a value "{}" under
			// configDatas appends "2|configDatas|{}|".
			DoPagePart("configDatas", jss.Serialize(gridConfigDatas), buffer);
			DoPagePart("gridItemCountDatas", jss.Serialize(gridItemCountDatas), buffer);
			DoPagePart("gridColumnExpandDatas", jss.Serialize(gridColumnExpandDatas), buffer);
		}

		/// <summary>
		/// 获取gspx文件中ListView配置对应数据集
		/// </summary>
		static void MakeListViewContextData(ScriptContext scriptContext, PageTag pageTag, StringBuilder buffer, GspxCache gspxCache, IHashObject contextData)
		{
			//listview count datas
			Dictionary<string, int> gridItemCountDatas = new Dictionary<string, int>();
			foreach (ListViewStruct listview in gspxCache.ListViewList)
			{
				listview.Page = pageTag;
				listview.Context = scriptContext;

				string dataSourceName = listview.DataSourceName;
				if (string.IsNullOrEmpty(dataSourceName))
					continue;

				object dataSource = scriptContext[dataSourceName];

				// List views accept only PagerDataSource and record no column expansions.
				if (dataSource != null && listview.Pager != PagerPosition.None && dataSource is PagerDataSource)
				{
					//数据集替换成DataTable
					object replaceDataSource = DoInitPagerData(pageTag, gridItemCountDatas, listview, dataSource);

					contextData.Remove(dataSourceName);
					contextData[dataSourceName] = replaceDataSource;
				}
			}

			JavaScriptSerializer jss = JavaScriptSerializer.CreateInstance();
			DoPagePart("listViewItemCountDatas", jss.Serialize(gridItemCountDatas), buffer);
		}

		/// <summary>
		/// 返回分页数据集的第一页
		/// </summary>
		static object DoInitPagerData(PageTag pageTag, Dictionary<string, int> gridItemCountDatas, BaseStruct grid, object dataSource)
		{
			string pager1Id = grid.ID + "_pager1", pager2Id = grid.ID + "_pager2";
			// TopAndBottom counts both pagers. Top uses the "_pager2" id. Any other position with
			// a pager uses "_pager1". For example, grid "g" with Top records only "g_pager2".
			if (grid.Pager == PagerPosition.TopAndBottom)
			{
				DoPagersItemCount(pageTag, gridItemCountDatas, grid, pager2Id, dataSource);
			}
			else if (grid.Pager == PagerPosition.Top)
			{
				pager1Id = pager2Id;
			}
			// With TopAndBottom, both calls page the same source. The returned first page comes
			// from the "_pager1" pager.
			return DoPagersItemCount(pageTag, gridItemCountDatas, grid, pager1Id, dataSource);
		}

		static object DoPagersItemCount(PageTag pageTag, Dictionary<string, int> gridItemCountDatas, BaseStruct grid, string pagerId, object dataSource)
		{
			// Each pager is created on the request's PageTag with the grid's page size. Its id is
			// the one the client looks up in the count map.
			Pager pager = new Pager(pageTag);
			pager.PageSize = grid.PageSize;
			pager.DataSource = dataSource;
			pager.ID = pagerId;
			// Add throws if the same pager id is recorded twice in one map, for example when two
			// grids share an ID.
			gridItemCountDatas.Add(pagerId, pager.GetDataSourceItemCount());
			return pager.GetDataSourceFirstPageItemList();
		}

	}
}
