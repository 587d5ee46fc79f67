/*
 * Maps tag names to either a tag Type or an ITagFactory. CreateTag and CreateTagScript look a name
 * up and then build by reflection for a Type, or hand off to the factory. Any other entry,
 * including a missing name, yields null. Merge copies another library's entries over this one. A
 * static table keeps one library per namespace URI.
 */
namespace Galbenia.Web.Script
{
	using System;
	using System.Collections;
	using Galbenia.Web.Script.Internal;

	public abstract class TagLibrary
	{
		public Hashtable Tags
		{
			get
			{
				return tags;
			}
		}

		public void RegisterTag(Type type)
		{
			RegisterTag(type.Name, type);
		}

		public void RegisterTag(string name, Type type)
		{
			// Assigning through the Hashtable indexer overwrites, so registering the same name
			// again replaces the earlier entry instead of throwing.
			tags[name] = type;
		}

		public void Merge(TagLibrary src)
		{
			foreach (DictionaryEntry e in src.tags)
			{
				// Entries from src replace local ones of the same name. Types and tag factories
				// are both copied as they are.
				tags[e.Key] = e.Value;
			}
		}

		protected void RegisterTagFactory(string name, ITagFactory tagFactory)
		{
			tags[name] = tagFactory;
		}

		internal TagScript CreateTagScript(string name)
		{
			object o = tags[name];
			// A missing name reads as null from the Hashtable and falls through to the final null
			// return.
			if (o is Type)
			{
				return TagScript.NewInstance((Type)o);
			}
			else if (o is ITagFactory)
			{
				return new TagScript((ITagFactory)o);
			}
            else return null;
		}

		public ITag CreateTag(string name, XmlAttributes attributes)
		{
			object o = tags[name];
			if (o is Type)
			{
				Type type = (Type)o;
				try
				{
					// The type needs a public parameterless constructor and must derive from Tag.
					// Both a construction failure and a failed cast are wrapped in
					// ScriptException. The attributes are used only by factories.
					return (Tag)Activator.CreateInstance(type);
				}
				catch (Exception e)
				{
					throw new ScriptException(e);
				}
			}
			else if (o is ITagFactory)
			{
				ITagFactory tagFactory = (ITagFactory)o;
				return tagFactory.CreateTag(name, attributes);
			}
            else return null;
		}

		private Hashtable tags = new Hashtable();

		protected TagLibrary()
		{
		}

		public static void Register(string namespaceURI, TagLibrary taglib)
		{
			// Registering again under the same URI replaces the earlier library.
			taglibs[namespaceURI] = taglib;
		}

		internal static object GetStatic(string namespaceURI)
		{
			return taglibs[namespaceURI];
		}

		internal static TagLibrary GetTagLibrary(string namespaceURI)
		{
			object o = GetStatic(namespaceURI);
			// Returns null when no library is registered under the URI.
			return o is TagLibrary ? (TagLibrary)o : null;
		}

		public static bool IsRegistered(string namespaceURI)
		{
			return taglibs.ContainsKey(namespaceURI);
		}

		/// <summary>
		/// Writes go through a synchronized wrapper, so registrations from several threads are
		/// serialized. The per-library tags table has no such wrapper.
		/// </summary>
		private static Hashtable taglibs = Hashtable.Synchronized(new Hashtable());
	}
}
