/*
 * Base class for control tags. DoTag renders in three abstract stages, BeginRender, Render and
 * EndRender, and then emits the control's init script; RenderTagWithoutScript runs only the three
 * stages. A control's identity comes from an explicit id or, failing that, from its data field.
 * GUID prefixes that identity with the owning page's internal id. The owning page is found through
 * the tag tree's root, or else through the context's root tag.
 */
using System;
using System.ComponentModel;
using Galbenia.Web.Script;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 控件标签基类。
    /// </summary>
    public abstract class Control : Tag, ILocationAware
    {
        private Location location;
        private string id;
        private string dataField;
        private string langId;
        private EventHandlerList serverEvents;
        private string guid;
        private bool visible = true;

        protected abstract void BeginRender(HtmlTextWriter writer);

        protected abstract void Render(HtmlTextWriter writer);

        protected abstract void EndRender(HtmlTextWriter writer);

        public abstract void RegisterInitScript(HtmlTextWriter writer);

        public override void DoTag(HtmlTextWriter writer)
        {
            RenderTag(writer);
        }

        /// <summary>
        /// Subclasses may override this to change or drop the init script. In the base version, the
        /// markup stages always run before the script.
        /// </summary>
        public virtual void RenderTag(HtmlTextWriter writer)
        {
            RenderTagWithoutScript(writer);
            RegisterInitScript(writer);
        }

        public void RenderTagWithoutScript(HtmlTextWriter writer)
        {
            BeginRender(writer);
            Render(writer);
            EndRender(writer);
        }

        /// <summary>
        /// Cached on first read. For example, page internal id "p1" and ID "name" give "p1_name".
        /// Changing ID afterwards does not change it, and a missing page throws.
        /// </summary>
        public string GUID
        {
            get
            {
                if (guid == null)
                {
                    guid = this.Page.InternalID + "_" + ID;
                }
                return guid;
            }
        }

        /// <summary>
        /// The tag tree's root is checked first, then the context's root tag, which covers controls
        /// whose tree does not end at a page. If neither is a PageTag, it throws.
        /// </summary>
        public PageTag Page
        {
            get
            {
                if (Root is PageTag)
                {
                    return (PageTag)Root;
                }
                else if (context.RootTag is PageTag)
                {
                    return (PageTag)context.RootTag;
                }
                else
                {
                    throw new InvalidOperationException("找不到 Page 标签");
                }
            }
        }

        /// <summary>
        /// An explicit non-empty id wins. Otherwise the data field is used with dots replaced by
        /// underscores, so "order.customer" becomes "order_customer". With neither set, the result
        /// is null.
        /// </summary>
        protected virtual string GetID()
        {
            return !string.IsNullOrEmpty(id) ? id : dataField != null ? dataField.Replace('.', '_') : null;
        }

        /// <summary>
        /// The raw id as set, without the data-field fallback that ID applies.
        /// </summary>
        internal string InternalID
        {
            get
            {
                return id;
            }
        }

        public virtual string ID
        {
            get
            {
                return GetID();
            }
            set
            {
                id = value;
            }
        }

        internal virtual string ControlID
        {
            get
            {
                return ID;
            }
        }

        public virtual bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public string DataField
        {
            get
            {
                return dataField;
            }
            set
            {
                dataField = value;
            }
        }

        public string LangID
        {
            get
            {
                return langId;
            }
            set
            {
                langId = value;
            }
        }

        public Location Location
        {
            get
            {
                return location;
            }
        }

        void ILocationAware.SetLocation(Location location)
        {
            this.location = location;
        }

        /// <summary>
        /// 创建与当前控件共享根标签和上下文的控件。
        /// </summary>
        /// <typeparam name="T">控件类型。</typeparam>
        /// <returns>新控件。</returns>
        public T CreateControl<T>() where T : Control, new()
        {
            // The new control gets this control's root and context but no parent, so Page and GUID
            // resolve through the shared root.
            T control = new T();
            control.Root = Root;
            control.Context = Context;
            return control;
        }

        /// <summary>
        /// 获得指定类型的父控件。
        /// </summary>
        /// <typeparam name="T">父控件类型。</typeparam>
        /// <returns>父控件。</returns>
        public T GetParent<T>() where T : Control
        {
            // Checks only the direct parent, not further ancestors. Raises a tag error naming both
            // tag types when the parent is missing or of another type.
            if (parent == null || !(parent is T))
            {
                throw new ScriptTagException(string.Format("请把 <{0}> 标签放到 <{1}> 标签内", GetType().Name, typeof(T).Name));
            }
            return (T)parent;
        }

        /// <summary>
        /// Created on first access. HasServerEvents reports whether the list has been created,
        /// without allocating it.
        /// </summary>
        protected EventHandlerList ServerEvents
        {
            get
            {
                if (serverEvents == null)
                {
                    serverEvents = new EventHandlerList();
                }
                return serverEvents;
            }
        }

        protected bool HasServerEvents()
        {
            return serverEvents != null;
        }
    }
}
