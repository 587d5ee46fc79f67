using System;
using System.Collections.Generic;
using System.Text;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Класс ScriptControl определяет базовый класс для контролов, связанных с клиентскими объектами.
    /// </summary>
    public abstract class ScriptControl : Control
    {
        /// <summary>
        /// Свойства объекта.
        /// </summary>
        protected Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// События объекта.
        /// </summary>
        protected Dictionary<string, string> events = new Dictionary<string, string>();

        /// <summary>
        /// Абстрактный метод, в котором клиентский объект должен вставить себя в страницу в виде javascript.
        /// </summary>
        protected abstract void InitScript();

        /// <summary>
        /// Определяет пространство имен клиентского объекта.
        /// </summary>
        /// <returns>Возвращает название пространства имен.</returns>
        protected virtual string GetScriptNamespace()
        {
            // The namespace is prefixed to the type name in ScriptTypeFullName.
            return "Sys.UI.Controls";
        }

        /// <summary>
        /// Определяет имя типа клиентского объекта.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetScriptTypeName()
        {
            // Null means the control has no client object. RegisterInitScript then does nothing,
            // and GetID derives no id.
            return null;
        }

        /// <summary>
        /// Определяет имя поля в родительской форме.
        /// </summary>
        /// <returns>Возвращает имя поля.</returns>
        protected override string GetID()
        {
            string id = base.GetID();
            // With no explicit ID, one is derived from the script type name with its first letter
            // lowered. For example, "TextBox" is passed as "textBox" to Page.GetControlID.
            if (string.IsNullOrEmpty(id))
            {
                string typeName = GetScriptTypeName();
                if (!string.IsNullOrEmpty(typeName))
                {
                    id = Page.GetControlID(typeName.Substring(0, 1).ToLower() + typeName.Substring(1));
                    // The derived value is stored in ID, so later calls return it without asking
                    // the page again.
                    ID = id;
                }
            }
            return id;
        }

        /// <summary>
        /// Добавляет свойство в javascript объект.
        /// </summary>
        /// <param name="name">Название свойства</param>
        /// <param name="value">Значение свойства</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        protected void AddScriptProperty(string name, object value, object defaultValue)
        {
            // Values equal to the default are not sent, so the client keeps its own default.
            // Equals compares boxed values, for example -2 with -2. defaultValue must not be null.
            if (!defaultValue.Equals(value))
            {
                AddScriptProperty(name, value);
            }
        }

        /// <summary>
        /// Добавляет свойство в javascript объект.
        /// </summary>
        /// <param name="name">Название свойства</param>
        /// <param name="value">Значение свойства</param>
        protected void AddScriptProperty(string name, string value)
        {
            // Null and empty strings are both left out of the client object.
            if (!string.IsNullOrEmpty(value))
            {
                // The cast selects the object overload; without it this call would resolve back to
                // the string overload.
                AddScriptProperty(name, (object)value);
            }
        }

        /// <summary>
        /// Добавляет свойство в javascript объект.
        /// </summary>
        /// <param name="name">Название свойства</param>
        /// <param name="value">Значение свойства</param>
        protected void AddScriptProperty(string name, object value)
        {
            // Null values are skipped. A repeated name replaces the earlier value.
            if (value != null)
            {
                properties[name] = value;
            }
        }

        /// <summary>
        /// Добавляет событие в javascript объект.
        /// </summary>
        /// <param name="name">Название события</param>
        /// <param name="value">Значение события</param>
        protected void AddScriptEvent(string name, string value)
        {
            // Null or empty handler names register no event. A repeated name replaces the earlier
            // handler.
            if (!string.IsNullOrEmpty(value))
            {
                events[name] = value;
            }
        }

        /// <summary>
        /// Дополняет StringBuilder события.
        /// </summary>
        /// <param name="init">Ссылка на StringBuilder в который будут дополнены события.</param>
        private void InitEventScript(StringBuilder init)
        {
            // Commas go only between pairs, so an empty dictionary would give {}.
            // RegisterInitScript avoids this by writing null instead.
            init.Append("{");
            bool first = true;
            foreach (KeyValuePair<string, string> de in events)
            {
                if (!first)
                {
                    init.Append(',');
                }
                else
                {
                    first = false;
                }
                // Handlers are appended without quotes so the client receives script references,
                // not strings. Keys are written as bare identifiers.
                string handler = Page.GetScriptEvent(de.Value);
                init.Append(de.Key).Append(':').Append(handler);
            }
            init.Append('}');
        }

        /// <summary>
        /// Формирует html элемента.
        /// </summary>
        /// <param name="writer">Текущий <see cref="HtmlTextWriter"/>, в который должен записывать элемент управления.</param>
        protected override void BeginRender(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Записывает в выходной поток содержимое элемента управления.
        /// </summary>
        /// <param name="writer">Текущий <see cref="HtmlTextWriter"/>, в который должен записывать элемент управления.</param>
        protected override void Render(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Записывает элемент в выходные поток.
        /// </summary>
        /// <param name="writer">Текущий <see cref="HtmlTextWriter"/>, в который должен записывать элемент управления.</param>
        protected override void EndRender(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Регистрирует клиентский объект.
        /// </summary>
        /// <param name="id">Идентификатор объекта в форме.</param>
        /// <param name="elementId">Идентификатор объекта в клиентском контроле.</param>
        protected void RegisterInitScript(string id, string elementId)
        {
            // The client object is registered only when both namespace and type name are
            // non-empty. The control is added to the page before InitScript runs, and the whole
            // call is skipped otherwise.
            string typeName = ScriptTypeFullName;
            if (typeName != null)
            {
                Page.AddControl(id, this);
                // InitScript fills the shared dictionaries, so it must run before they are
                // serialized. Running it again overwrites the same keys rather than duplicating
                // them.
                InitScript();
                StringBuilder init = new StringBuilder(80);
                // This builds a call such as $create(Sys.UI.Controls.TextBox, {"tabIndex":3},
                // "ctl_textBox", {dataBind:handler}, form); where element id and events fall back
                // to the literal null.
                init.Append("$create(").Append(typeName).Append(", ");
                Page.Serializer.Serialize(properties, init);
                init.Append(", ");
                if (elementId != null)
                {
                    init.Append("\"").Append(GetClientID(elementId)).Append('"');
                }
                else
                {
                    init.Append("null");
                }
                init.Append(", ");
                if (events.Count > 0)
                {
                    InitEventScript(init);
                }
                else
                {
                    init.Append("null");
                }
                init.Append(", form);");
                Page.AddInitScript(init.ToString());
            }
        }

        /// <summary>
        /// Возвращает словарь с параметрами клиентского объекта.
        /// </summary>
        /// <returns></returns>
        internal IHashObject GetCreateParams()
        {
            // InitScript runs first so properties and events reflect the current state of the
            // control.
            InitScript();
            string typeName = ScriptTypeFullName;
            IHashObject answer = new HashObject();
            // RawText keeps the type name unquoted so it is emitted as a script reference. The
            // type is null when either name part is empty.
            answer["type"] = typeName != null ? new Ajax.RawText(typeName) : null;
            // Empty collections are reported as null rather than as empty objects.
            answer["properties"] = properties.Count > 0 ? properties : null;
            IHashObject events = new HashObject();

            foreach (KeyValuePair<string, string> de in this.events)
            {
                string handler = Page.GetScriptEvent(de.Value);
                events.Add(de.Key, new Ajax.RawText(handler));
            }
            answer["events"] = events.Count > 0 ? events : null;
            GetOtherParams(answer);
            return answer;
        }

        /// <summary>
        /// Заполняет параметры объекта.
        /// </summary>
        /// <param name="answer"></param>
        protected virtual void GetOtherParams(IHashObject answer)
        {
        }

        /// <summary>
        /// Возвращает свойства клиентского объекта.
        /// </summary>
        internal Dictionary<string, object> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Возвращает события клиентского объекта.
        /// </summary>
        internal IDictionary<string, string> Events
        {
            get { return events; }
        }

        /// <summary>
        /// Фомирует идентификатор ожидаемого элемента управления.
        /// </summary>
        /// <param name="id">Идентификатор объекта в форме.</param>
        /// <returns>Идентификатор объекта.</returns>
        protected string GetClientID(string id)
        {
            return Page.GetControlClientID(id);
        }

        /// <summary>
        /// Идентификатор объекта клиентского контрола.
        /// </summary>
        private string clientID;

        /// <summary>
        /// Устанавливает фиксированное значение идентификатора клиентского объекта, используемое вместо автоматически сгенерированного.
        /// </summary>
        /// <param name="value">Идентификатор объекта.</param>
        internal void SetClientID(string value)
        {
            this.clientID = value;
        }

        /// <summary>
        /// Возвращает идентификатор объекта клиентского контрола.
        /// </summary>
        public virtual string ClientID
        {
            get
            {
                // The first read fixes the client id from the current ID. Later changes to ID are
                // not reflected unless SetClientID sets a value first.
                if (clientID == null)
                {
                    clientID = GetClientID(ID);
                }
                return clientID;
            }
        }

        /// <summary>
        /// Возвращает название типа объекта на клиенте.
        /// </summary>
        public string ScriptTypeFullName
        {
            get { return GetScriptTypeFullName(GetScriptNamespace(), GetScriptTypeName()); }
        }

        /// <summary>
        /// Возвращает название типа объекта на клиенте.
        /// </summary>
        /// <param name="scriptNamespace">Пространство имен.</param>
        /// <param name="scriptTypeName">Имя типа объекта.</param>
        /// <returns>Название типа объекта.</returns>
        public static string GetScriptTypeFullName(string scriptNamespace, string scriptTypeName)
        {
            // Returns null when either part is null or empty. Otherwise the result is, for
            // example, "Sys.UI.Controls" + "." + "TextBox".
            return string.IsNullOrEmpty(scriptTypeName) || string.IsNullOrEmpty(scriptNamespace) ? null : scriptNamespace + "." + scriptTypeName;
        }
    }
}
