/*
 * Runs a tag whose name was known at parse time. It creates the tag and, if it is only a
 * placeholder StaticTag, asks the tag library registered for its URI for a real tag. It then binds
 * the context, sets every parsed attribute and calls DoTag, restoring the context's root and
 * current URLs in all cases.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using Galbenia.Common;
using Galbenia.Expressions;
using Galbenia.Logging;
using Galbenia.Web.Common;

namespace Galbenia.Web.Script.Internal {
    /// <summary>
    /// 静态标签脚本类
    /// </summary>
	internal class StaticTagScript : TagScript {
		
        public StaticTagScript() {
		}

        public StaticTagScript(ITagFactory tagFactory) : base(tagFactory) {
        }

		public override void Run(ScriptContext context, HtmlTextWriter writer) {
			ITag tag = null;
			try {
                // Script errors raised while creating or resolving the tag are rethrown as
                // ScriptTagException.
                tag = CreateTag(context);
				if (tag is StaticTag) {
					tag = FindDynamicTag(context, (StaticTag)tag);
                    SetTag(tag);
				}
			} catch (ScriptException ex) {
				throw new ScriptTagException(ex);
			}

            // Saved before the try so the finally block puts them back even if SetContextUrls,
            // attribute setup or DoTag throws.
            Url oldRootUrl = context.RootUrl;
            Url oldCurrentUrl = context.CurrentUrl;

            try {
                // Returning here still runs the finally block, which restores the unchanged URLs.
                if (tag == null) {
                    return;
                }
                
                tag.Context = context;
                SetContextUrls(context);

                // 设置动态属性
                IDynaTag dynaTag = (IDynaTag) tag;
                foreach (KeyValuePair<string, IExpression> pair in attributes) {
                    string name = pair.Key;
                    IExpression expression = pair.Value;
                    object value = null;
                    // An attribute whose declared type is an expression gets the unevaluated
                    // expression, so the tag can evaluate it later (as SetTag does with Value);
                    // any other attribute is evaluated now.
                    if (typeof(IExpression).IsAssignableFrom(dynaTag.GetAttributeType(name))) {
                        value = expression;
                    } else {
                        value = expression.Evaluate(context);
                    }
                    dynaTag.SetAttribute(name, value);
                }

                tag.DoTag(writer);
            } catch (ScriptException ex) {
                HandleException(ex);
            } catch (Exception ex) {
                HandleException(ex);
            } finally {
                context.CurrentUrl = oldCurrentUrl;
                context.RootUrl = oldRootUrl;
            }
		}
        
        /// <summary>
        /// 根据 TagLibrary 返回动态标签。如果返回的不是动态标签，
        /// 则返回原始的 StaticTag 对象
        /// </summary>
        protected ITag FindDynamicTag(ScriptContext context, StaticTag tag) {
            // If no library matches the URI, or it creates no tag, the original StaticTag is
            // returned unchanged.
            TagLibrary library = context.GetTagLibrary(tag.Uri);
            if (library != null) {
                ITag dynaTag = library.CreateTag(tag.LocalName, XmlAttributes);
                if (dynaTag != null) {
                    // Parent and body are copied so the new tag runs in the placeholder's position
                    // with the same content.
                    dynaTag.Parent = tag.Parent;
                    dynaTag.Body = tag.Body;
                    return dynaTag;
                }
            }
            return tag;
        }
	}
}
