/*
 * Runs one parsed template tag. A factory creates the live tag object, which is linked to its
 * parent tag and root and given the attribute expressions, either through IDynaTag or through
 * reflection on properties and events. The tag then runs through DoTag or an interceptor. Each
 * TagScript keeps its live tag in a per-thread slot, so child TagScripts on the same thread can
 * find their parent's tag. The static caches are shared by all instances: member lookups per type,
 * UpdatePanel tag info per client id, and the optional gspx expression cache per page id. Parent,
 * TagBody and attributes must be set before Run, and Compile compiles the body in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using Galbenia.Web.Common;
using Galbenia.Expressions;
using Galbenia.Web.Script.Internal;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// Records what is needed to find an UpdatePanel's tag again: the TagScript, the page script
	/// path, and, when the context has a parent, the parent's script path and the name of the
	/// parent variable holding RunParams.
	/// </summary>
	internal class TagInfo
	{
		public readonly TagScript TagScript;
		public readonly string ScriptPath;
		public string ParentScriptPath;
		public string ParentRunParamsName;

		public TagInfo(TagScript tagScript, string scriptPath)
		{
			this.TagScript = tagScript;
			this.ScriptPath = scriptPath;
		}
	}

	/// <summary>
	/// 标记类
	/// </summary>
	internal class TagScript : IScript
	{
		/// <summary>
		/// Maps an UpdatePanel ClientID to its TagInfo. Run checks ContainsKey before adding, so
		/// the first TagInfo stored for a client id is the one that stays.
		/// </summary>
		private static readonly Hashtable clientTagInfos = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Created lazily on first use; this class locks on it while reading or changing it.
		/// </summary>
		private static Dictionary<string, GspxResolveItem> gspxResolveCache = null;
		/// <summary>
		/// Maps each tag Type to its own synchronized table of attribute name to PropertyInfo or
		/// EventInfo, built up by GetMemberCache and GetMemberInfo.
		/// </summary>
		private static readonly Hashtable typeCache = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// Wraps a tag type in a DefaultTagFactory, so CreateTag builds instances of that type.
		/// </summary>
		public static TagScript NewInstance(Type tagType)
		{
			ITagFactory tagFactory = new DefaultTagFactory(tagType);
			return new TagScript(tagFactory);
		}

		private string filename;
		private string localName;
		private Galbenia.Web.Script.Location location;
		private XmlAttributes xmlAttributes;
		private ITagFactory tagFactory;
		private IScript tagBody;
		private TagScript parent;
		private Galbenia.Web.Common.Url scriptUrl;
		private string clientId;

		/// <summary>
		/// Attribute expressions keyed by name, filled by AddAttribute; Dictionary.Add throws
		/// ArgumentException if the same name is added twice.
		/// </summary>
		protected Dictionary<string, IExpression> attributes = new Dictionary<string, IExpression>();

		/// <summary>
		/// 标签构造器
		/// </summary>
		public TagScript() { }
		public TagScript(ITagFactory tagFactory)
		{
			this.tagFactory = tagFactory;
		}

		/// <summary>
		/// 设置模版文件名
		/// </summary>
		public string Filename { set { filename = value; scriptUrl = filename != null ? ScriptContext.GetContextUrl(new Galbenia.Web.Common.Url(filename)) : null; } }
		/// <summary>
		/// 设置标签在模版文件中的名称
		/// </summary>
		public string LocalName { set { localName = value; } }
		/// <summary>
		/// 获取或设置标签在模版文件中的位置
		/// </summary>
		public Galbenia.Web.Script.Location Location { get { return location; } set { location = value; } }
		/// <summary>
		/// 获取或设置标签指定的属性集合
		/// </summary>
		public XmlAttributes XmlAttributes { get { return xmlAttributes; } set { xmlAttributes = value; } }

		/// <summary>
		/// 设置父级标签
		/// </summary>
		public TagScript Parent { set { parent = value; } }
		/// <summary>
		/// 设置标签体脚本
		/// </summary>
		public IScript TagBody { set { tagBody = value; } }

		#region IScript 成员

		/// <summary>
		/// 编译标签体
		/// </summary>
		/// <returns></returns>
		public IScript Compile()
		{
			// Replaces the body with its compiled form and returns this instance, so the caller
			// can use the result in place of the original script.
			if (tagBody != null)
			{
				tagBody = tagBody.Compile();
			}
			return this;
		}

		public override string ToString()
		{
			// Needs Location to be set; with a null location this line throws
			// NullReferenceException.
			return base.ToString() + "[tag=" + location.ElementInfo + "]";
		}

		#endregion

		/// <summary>
		/// 设置上下文路径
		/// </summary>
		protected void SetContextUrls(ScriptContext context)
		{
			// Fills in only the URLs the context is missing, using this tag's script URL, so URLs
			// already set by an outer tag are kept; Run puts back the previous values afterwards.
			if ((context.CurrentUrl == null || context.RootUrl == null) && scriptUrl != null)
			{
				if (context.RootUrl == null) context.RootUrl = scriptUrl;
				if (context.CurrentUrl == null) context.CurrentUrl = scriptUrl;
			}
		}

		/// <summary>
		/// Sets this tag's Location only when the exception has none, then rethrows. Each enclosing
		/// TagScript.Run passes the exception through here again, so the innermost tag's location
		/// is the one that survives.
		/// </summary>
		protected void HandleException(ScriptException e)
		{
			if (e.Location == null)
			{
				e.Location = this.Location;
			}

			throw e;
		}

		/// <summary>
		/// Wraps any other exception in ScriptTagException so it also gets a location before being
		/// rethrown.
		/// </summary>
		protected void HandleException(Exception e)
		{
			ScriptException scriptException = new ScriptTagException(e);

			HandleException(scriptException);
		}

		/// <summary>
		/// Each TagScript allocates its own thread data slot, so requests running the same parsed
		/// TagScript on different threads each see their own ITag; GetTag returns null on a thread
		/// that has not stored one.
		/// </summary>
		private LocalDataStoreSlot tagSlot = Thread.AllocateDataSlot();
		public ITag GetTag()
		{
			return (ITag)Thread.GetData(tagSlot);
		}
		protected void SetTag(ITag tag)
		{
			Thread.SetData(tagSlot, tag);
		}

		protected ITag CreateTag(ScriptContext context)
		{
			// 创建标记器
			ITag tag = null;
			if (tagFactory != null)
			{
				tag = tagFactory.CreateTag(localName, this.XmlAttributes);
			}
			// 标签为空则不往下执行
			if (tag != null)
			{
				ConfigureTag(tag, context);
			}
			// Stores the result even when it is null, which replaces any tag left in this slot by
			// an earlier run on the same thread.
			SetTag(tag);
			return tag;
		}

		internal static TagInfo FindTagInfo(string clientId)
		{
			return (TagInfo)clientTagInfos[clientId];
		}
		protected void ConfigureTag(ITag tag, ScriptContext context)
		{
			// 配置标签
			// first compile it
			if (tag is ICompilableTag)
			{
				((ICompilableTag)tag).Compile();
			}

			// then hook it up
			ITag parentContext = null;
			// The parent's live tag comes from the parent TagScript's thread slot, so the parent's
			// Run must already have created its tag on this same thread.
			if (parent != null)
			{
				parentContext = parent.GetTag();
			}

			tag.Parent = parentContext;
			// A tag with no parent becomes its own root, and the first such tag in a context is
			// recorded as context.RootTag.
			if (parentContext == null)
			{
				tag.Root = tag;
				if (context.RootTag == null)
				{
					context.RootTag = tag;
				}
			}
			else
			{
				tag.Root = parentContext.Root;
			}
			// set the tag's body
			tag.Body = this.tagBody;
			// set the tag's location if its aware of it
			if (tag is ILocationAware)
			{
				((ILocationAware)tag).SetLocation(this.Location);
			}
		}

		public void AddAttribute(string name, IExpression expression)
		{
			attributes.Add(name, expression);
		}

		/// <summary>
		/// 执行标签
		/// </summary>
		public virtual void Run(ScriptContext context, HtmlTextWriter writer)
		{
			Run(context, writer, null);
		}

		private TagInfo CreateTagInfo(ScriptContext context)
		{
			TagInfo tagInfo = new TagInfo(this, context.PageInfo.ScriptPath);
			// ParentRunParamsName is found by reference identity: the first parent variable whose
			// value is the same object as RunParams. It stays null when no variable matches or
			// RunParams is null.
			if (context.Parent != null)
			{
				tagInfo.ParentScriptPath = context.Parent.PageInfo.ScriptPath;
				object value = context.RunParams;
				if (value != null)
				{
					Hashtable parentVars = context.Parent.Variables;
					foreach (DictionaryEntry en in parentVars)
					{
						if (object.ReferenceEquals(en.Value, value))
						{
							tagInfo.ParentRunParamsName = (string)en.Key;
							break;
						}
					}
				}
			}
			return tagInfo;
		}

		internal static Dictionary<string, GspxResolveItem> GspxResolveCache
		{
			get
			{
				// Returns null when the setting is off. CompareExchange publishes only one
				// dictionary if two threads race to create it.
				if (Settings.GspxResolveCache)
				{
					if (gspxResolveCache == null)
					{
						Interlocked.CompareExchange(ref gspxResolveCache, new Dictionary<string, GspxResolveItem>(), null);
					}
					return gspxResolveCache;
				}
				return null;
			}
		}
		internal void Run(ScriptContext context, HtmlTextWriter writer, IScriptInterceptor interceptor)
		{
			// The context URLs are saved before the run so the finally block can undo what
			// SetContextUrls changes, including after an early return or an exception.
			Galbenia.Web.Common.Url rootUrl = context.RootUrl;
			Galbenia.Web.Common.Url currentUrl = context.CurrentUrl;
			try
			{
				// 创建标记
				ITag tag = CreateTag(context);
				// 标签为空则不往下执行
				if (tag == null)
				{
					return;
				}
				tag.Context = context;
				string pageId = writer.PageId;

				// WebMehodBasePath：Route\aaa\（Static?static=true, Static?static=false）\bbb.gspx句柄路径
				SetContextUrls(context);

				// 设置标签属性和事件
				bool isRootTag = tag == tag.Root;
				// isRootTag is used in SetAttributes to skip xmlns declarations, which only appear
				// on the root element.
				SetAttributes(context, tag, isRootTag, pageId);
				// 执行标记
				if (interceptor == null)
				{
					tag.DoTag(writer);
					// 如果当前标签是UpdatePanel, 保存标签信息
					if (tag is IUpdatePanel)
					{
						// 1、获取ClientID
						string clientId = ((IUpdatePanel)tag).ClientID;
						// Only the first run that reports a given non-null ClientID registers it.
						// Later runs with the same id leave the stored TagInfo and this.ClientID
						// unchanged.
						if (clientId != null
							&& !clientTagInfos.ContainsKey(clientId))
						{
							// 2、缓存相关UpdatePanel的标签信息
							this.ClientID = clientId;
							
							clientTagInfos[clientId] = CreateTagInfo(context);
						}
					}
				}
				else
				{
					// When an interceptor is given it runs the tag instead, and no UpdatePanel
					// registration takes place.
					interceptor.DoTag(writer, tag);
				}
			}
			catch (ScriptException scriptEx)
			{
				HandleException(scriptEx);
			}
			catch (ThreadAbortException)
			{
				// 由子控件抛出异常，执行结束
			}
			catch (Exception ex)
			{
				// Exceptions that GetIsMessageException flags propagate unchanged; all others are
				// wrapped with this tag's location.
				if (InternalUtils.GetIsMessageException(ex))
				{
					throw;
				}
				HandleException(ex);
			}
			finally
			{
				context.CurrentUrl = currentUrl;
				context.RootUrl = rootUrl;
			}
		}

		/// <summary>
		/// 设置标签属性和事件
		/// </summary>
		/// <param name="context"></param>
		/// <param name="tag"></param>
		private void SetAttributes(ScriptContext context, ITag tag, bool isRootTag, string pageId)
		{
			if (tag is IDynaTag)
			{
				IDynaTag dynaTag = (IDynaTag)tag;
				foreach (KeyValuePair<string, IExpression> entry in attributes)
				{
					string name = entry.Key;
					IExpression expression = entry.Value;
					Type type = dynaTag.GetAttributeType(name);
					object value = null;
					// The raw expression is passed only when the target type accepts IExpression
					// but not every object. For example, a parameter of type IExpression gets the
					// expression itself, while object or string gets the evaluated value. A null
					// type, meaning the attribute type is unknown, also leads to evaluation.
					if (type != null
						&& type.IsAssignableFrom(typeof(IExpression))
						&& !type.IsAssignableFrom(typeof(object)))
					{
						// The property accepts an IExpression - no point in evaluating it, just give it the expression
						value = expression;
					}
					else
					{
						// Evaluate the expression and pass that in
						value = expression.EvaluateRecurse(context);
					}
					dynaTag.SetAttribute(name,value);
				}
			}
			else
			{
				Type type = tag.GetType();
				Hashtable cache = GetMemberCache(type);
				// 处理表达式
				foreach (KeyValuePair<string, IExpression> entry in attributes)
				{
					string propName = entry.Key;
					// The ordinal prefix test skips any xmlns attribute on the root tag, for
					// example "xmlns" or "xmlns:x", before member lookup can reject it as unknown.
					if (isRootTag && propName.StartsWith("xmlns", StringComparison.Ordinal))
					{
						continue;
					}
					IExpression expression = entry.Value;
					// GSPX表达式处理
					if (expression is GalbeniaExpression
						&& tag is Script.UI.Control)
					{
						string controlId = ((Script.UI.Control)tag).ID;
						// Expressions are recorded for the gspx cache only when caching is on and
						// both the page id and the control ID are non-empty.
						if (GspxResolveCache != null
							&& !string.IsNullOrEmpty(pageId)
							&& !string.IsNullOrEmpty(controlId))
						{
							if (string.IsNullOrEmpty(controlId))
							{
								throw new Exception(string.Format(@"开启gspx缓存模式，对有表达式的控件，必须设定其DataField, 当前检查到控件""{0}""未设置", tag));
							}
							string rawExpression = ((Expression)entry.Value).ExpressionText;
							// 去掉<%#和%>
							rawExpression= rawExpression.Substring(2, rawExpression.Length - 3);
							GalbeniaExpression ceExpression = new GalbeniaExpression(new ExpressionBase(rawExpression));
							var pair = new KeyValuePair<string, GalbeniaExpression>(entry.Key, ceExpression);
							List<KeyValuePair<string, GalbeniaExpression>> expressions;
							// The indexer expects an entry for pageId to already exist; a missing
							// entry throws KeyNotFoundException.
							lock (gspxResolveCache)
							{
								if (!gspxResolveCache[pageId].ExpressionList.TryGetValue(controlId, out expressions))
								{
									expressions = new List<KeyValuePair<string, GalbeniaExpression>>();
									gspxResolveCache[pageId].ExpressionList.Add(controlId, expressions);
								}
								// Only the first expression recorded for an attribute name on a
								// given control is kept.
								if (!expressions.Exists(a => a.Key == entry.Key))
								{
									expressions.Add(pair);
								}
							}
						}
					}
					// Property lookup is tried before event lookup, so a property wins if a type
					// has both under the same name.
					MemberInfo member = GetMemberInfo(cache, type, propName);
					if (member is PropertyInfo)
					{
						PropertyInfo property = ((PropertyInfo)member);
						Type propType = property.PropertyType;
						object value = null;
						if (propType.IsAssignableFrom(typeof(IExpression)) && !propType.IsAssignableFrom(typeof(Object)))
						{
							// The property accepts an IExpression - no point in evaluating it, just give it the expression
							value = expression;
						}
						else
						{
							// Evaluate the expression and pass that in
							value = expression.EvaluateRecurse(context);
							// Strings are converted for non-string properties. Enum types go
							// through Enum.Parse, so "Left" becomes that member. Other types go
							// through Convert.ChangeType, which turns "3" into 3 for an int. A
							// failed conversion throws, and Run then wraps the exception with this
							// tag's location.
							if ((value is string) && (propType != typeof(string)))
							{
								// we have a type conversion happening so call TypeConverters
								if (propType.IsSubclassOf(typeof(Enum)))
								{
									// 解析枚举字符串
									value = Enum.Parse(propType, (string)value);
								}
								else
								{
									value = Convert.ChangeType(value, propType);
								}
							}
							else if (propType == typeof(string))
							{
								// For string properties, DBNull becomes an empty string, other
								// non-string values use ToString, and null stays null.
								if (value == DBNull.Value)
								{
									value = string.Empty;
								}
								else if (value != null && !(value is string))
								{
									value = value.ToString();
								}
							}
						}

						// 设置属性                     
						property.SetValue(tag, value, null);
					}
					else if (member is EventInfo)
					{
						// 处理事件绑定
						object value = expression.EvaluateRecurse(context);
						// An event attribute must evaluate to a string naming an instance method
						// on the page's Controller; the delegate is bound to that controller
						// object.
						if (value == null)
						{
							throw new ScriptException(string.Format(@"事件“{0}.{1}”必须赋值", type.Name, propName));
						}
						if (!(value is string))
						{
							throw new ScriptException(string.Format(@"事件“{0}.{1}”的值“{2}”类型“{3}”不对，应该为字符串", type.Name, propName, value.ToString(), value.GetType().Name));
						}
						// 绑定事件
						Controller controller = context.PageInfo.Controller;
						EventInfo evt = (EventInfo)member;
						try
						{
							// 创建委托
							Delegate handler = Delegate.CreateDelegate(evt.EventHandlerType, controller, (string)value);
							// 执行添加控件事件
							evt.GetAddMethod().Invoke(tag, new object[] { handler });
						}
						catch (Exception ex)
						{
							// 找不到此方法，或方法签名和事件的不匹配（严格匹配）
							throw new ScriptException(string.Format(@"事件“{0}.{1}”＝“{2}”绑定失败，可能是因为方法不存在或参数不匹配", type.Name, propName, value.ToString()), ex);
						}
					}
					else
					{
						// 找不到属性
						throw new ScriptException((Galbenia.Common.ReflectionUtils.GetNoPropMessage(tag, propName)));
					}
				}
			}

		}
		private void SetGspxResolveCache(HtmlTextWriter writer, bool isPage)
		{
			string pageId = writer.PageId;
			// Stores the rendered buffer text for the page, creating the page entry first if it is
			// missing; it does nothing unless the tag is a page, caching is on and the page id is
			// non-empty.
			if (isPage && GspxResolveCache != null && !string.IsNullOrEmpty(pageId))
			{
				lock (gspxResolveCache)
				{
					if (!gspxResolveCache.ContainsKey(pageId))
					{
						gspxResolveCache.Add(pageId, new GspxResolveItem());
					}
					gspxResolveCache[pageId].GspxResolved = writer.Buffer.ToString();
				}
			}
		}

		private bool GspxResolveIsCached(HtmlTextWriter writer, ITag tag, out bool isPage)
		{
			isPage = false;
			string pageId = writer.PageId;
			if (tag is Galbenia.Web.Script.UI.PageTag)
			{
				isPage = true;
			}
			// 检查缓存是否存在
			if (!isPage || GspxResolveCache == null || string.IsNullOrEmpty(pageId))
			{
				return false;
			}
			return false;
		}

		internal string ClientID
		{
			get { return clientId; }
			set { clientId = value; }
		}

		private static Hashtable GetMemberCache(Type type)
		{
			// Double-checked locking: the lock is taken only when the type has no table yet, and
			// the table is read again inside it so two threads cannot create two tables for one
			// type.
			Hashtable cache = (Hashtable)typeCache[type];
			if (cache == null)
			{
				lock (typeCache)
				{
					cache = (Hashtable)typeCache[type];
					if (cache == null)
					{
						cache = Hashtable.Synchronized(new Hashtable());
						typeCache[type] = cache;
					}
				}
			}
			return cache;
		}

		private static MemberInfo GetMemberInfo(Hashtable cache, Type type, string name)
		{
			MemberInfo member = (MemberInfo)cache[name];
			if (member == null)
			{
				lock (cache)
				{
					member = (MemberInfo)cache[name];
					if (member == null)
					{
						BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
						member = type.GetProperty(name, flags);
						if (member == null)
						{
							member = type.GetEvent(name, flags);
						}
						// A name with no matching property or event stores null, which reads back
						// as a miss, so the reflection lookup runs again on the next call.
						cache[name] = member;
					}
				}
			}
			return member;
		}

		/// <summary>
		/// Holds gspx cache data for one page: the rendered text, plus each control ID's list of
		/// attribute name and expression pairs.
		/// </summary>
		internal class GspxResolveItem
		{
			private string gspxResolved;
			private Dictionary<string, List<KeyValuePair<string, GalbeniaExpression>>> expressionList;

			public GspxResolveItem()
			{
				ExpressionList = new Dictionary<string, List<KeyValuePair<string, GalbeniaExpression>>>();
			}

			public string GspxResolved
			{
				get { return gspxResolved; }
				set { gspxResolved = value; }
			}

			public Dictionary<string, List<KeyValuePair<string, GalbeniaExpression>>> ExpressionList
			{
				get { return expressionList; }
				set { expressionList = value; }
			}
		}
	}
}
