using System;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Writes the common HTML attributes and script properties shared by form controls, and hands
    /// itself to a layout group when placed in one.
    /// </summary>
    public class WebControl : ScriptControl, IWebControl
    {
        /// <summary>
        /// Определяет, включен ли клиентский контрол. Если свойство принимает значение true, то контрол разрешен для разметки на странице. Значение по умолчанию - true.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Номер места в последовательном порядке "Tab, Shift+Tab " на странице.
        /// </summary>
        private int tabIndex = -2;

        /// <summary>
        /// Определяет, будет ли установлен фокус на следующий объект при нажатии клавиши Enter на элементе формы.
        /// </summary>
        private bool tabOnEnter = true;

        /// <summary>
        /// Коллекция CSS-стилей элемента формы.
        /// </summary>
        private CssStyleCollection style = new CssStyleCollection();

        /// <summary>
        /// Признак доступности (видимости) элемента управления на отчете.
        /// </summary>
        private bool reportVisible = true;

        /// <summary>
        /// Признак доступности (видимости) метки элемента управления.
        /// </summary>
        private bool showLabel = true;

        /// <summary>
        /// Определяет, доступны ли ресурсы редактирования этого объекта.
        /// </summary>
        protected bool supportsLayout = true;
        
        /// <summary>
        /// Признак для панели полей ввода, при установке false в DialogLayoutGroup Rect будет равен (0,0,0,0)
        /// </summary>
        private bool _showPanel = true;

        /// <summary>
        /// Отрисовка элемента управления.
        /// </summary>
        /// <param name="writer">Текущий <see cref="HtmlTextWriter"/>, в который должен записывать элемент управления.</param>
        public override void DoTag(HtmlTextWriter writer)
        {
            // Inside a layout group that supports layout, the control does not render itself; the
            // group receives it together with its label.
            if (Parent is ILayoutGroup && supportsLayout)
                ((ILayoutGroup)Parent).AddItem(Label, this);
            else
                base.DoTag(writer);
        }

        /// <summary>
        /// Текст метки.
        /// </summary>
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public bool ShowPanel
        {
            get { return _showPanel; }
            set { _showPanel = value; }
        }

        /// <summary>
        /// Стиль метки.
        /// </summary>
        public string LabelStyle
        {
            get { return labelStyle; }
            set { labelStyle = value; }
        }

        /// <summary>
        /// Определяет псевдоним для отчета или целое выражение вычисления.
        /// </summary>
        public string ReportField
        {
            get { return reportField; }
            set { reportField = value; }
        }

        /// <summary>
        /// Возвращает или задает признак доступности (видимости) элемента управления на отчете.
        /// </summary>
        public bool ReportVisible
        {
            get { return reportVisible; }
            set { reportVisible = value; }
        }

        /// <summary>
        /// Возвращает или задает признак, определяющий нужно ли добавлять метку к контролу.
        /// Если контрол не поддерживает метку, устанавливать данное свойство не имеет смысла.
        /// </summary>
        public bool ShowLabel
        {
            get { return showLabel; }
            set { showLabel = value; }
        }

        /// <summary>
        /// Формирует html элемента.
        /// </summary>
        /// <param name="writer">Текущий <see cref="HtmlTextWriter"/>, в который должен записывать элемент управления.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Element
            writer.WriteClassAttribute(HtmlUtils.JoinCssClass(GetCssClass(), additionalCssClass));
            // The element id is the cached ClientID, so it matches the element id passed to
            // $create.
            writer.WriteIdAttribute(ClientID);
            writer.WriteEnabledAttribute(enabled);
            writer.WriteTabIndexAttribute(tabIndex);
            writer.WriteTitleAttribute(hint);
        }

        /// <summary>
        /// Записывает элемент в выходные поток.
        /// </summary>
        /// <param name="writer">Текущий <see cref="HtmlTextWriter"/>, в который должен записывать элемент управления.</param>
        protected override void EndRender(HtmlTextWriter writer)
        {
            // The style attribute is written last, after the attributes from Render, and includes
            // TextColor and Visible.
            writer.WriteStyleAttribute(style.Value);
        }

        /// <summary>
        /// Регистрирует контрол как клиентский объект.
        /// </summary>
        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            string id = ID;
            // A control without an ID registers no client object. When one exists, the same id
            // serves as the form key and the element id.
            if (!string.IsNullOrEmpty(id))
            {
                RegisterInitScript(id, id);
            }
        }

        /// <summary>
        /// Определяет CSS-класс контрола.
        /// </summary>
        /// <returns>Название CSS-класса.</returns>
        protected virtual string GetCssClass()
        {
            return null;
        }

        /// <summary>
        /// Клиентский код инициализации объекта.
        /// </summary>
        protected override void InitScript()
        {
            AddScriptProperty("tag", tag);
            // A '\0' access key gives 0 and is not sent. Otherwise the upper-case character code
            // is sent, for example 'a' becomes 65.
            AddScriptProperty("accessKey", (int)char.ToUpper(accessKey), 0);
            AddScriptProperty("tabOnEnter", tabOnEnter, true);
            // -2 is the unset value. It is written to the tabindex attribute by Render but left
            // out of the script properties.
            AddScriptProperty("tabIndex", tabIndex, -2);
            AddScriptProperty("enabled", enabled, true);
            AddScriptProperty("dataField", DataField);
            AddScriptProperty("langId", LangID);
            AddScriptProperty("label", Label);
            // The text color is kept in Style, so it also appears in the style attribute written
            // by EndRender.
            AddScriptProperty("textColor", TextColor);
            AddScriptProperty("reportField", ReportField);
            AddScriptProperty("reportVisible", reportVisible, true);
            // ShowPanel is sent only when false, because true is the default.
            AddScriptProperty("showPanel", _showPanel, true);
            
            AddScriptEvent("labelClick", OnLabelClick);
            AddScriptEvent("dataBind", OnDataBind);
        }

        protected void AddValidationType(Type value)
        {
            // Validation types are keyed by ClientID, so the client id is fixed at this point.
            Page.ValidationTypes.Add(ClientID, value);
        }

        /// <summary>
        /// Определяет, необходимо ли контролу вывод клиентского кода.
        /// </summary>
        internal virtual bool NeedClientScript
        {
            get
            {
                // Client script is needed when any of InternalID, DataField, ReportField or
                // OnLabelClick is set, or when LangID is set.
                return !(string.IsNullOrEmpty(InternalID) && string.IsNullOrEmpty(DataField) && string.IsNullOrEmpty(ReportField) && string.IsNullOrEmpty(OnLabelClick))
                        || !string.IsNullOrEmpty(LangID);
            }
        }


        #region Свойства!

        /// <summary>
        /// Возвращает или задает любой произвольный объект.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Возвращает или задает признак доступности элемента управления.
        /// </summary>
        public virtual bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Возвращает или задает признак, который определяет возможность установки фокуса клавишей Enter или со стрелок клавиатуры.
        /// </summary>
        public bool TabOnEnter
        {
            get { return tabOnEnter; }
            set { tabOnEnter = value; }
        }

        /// <summary>
        /// Возвращает значение, указывающее номер улучшенного порядка "Tab и Shift+Tab" доступа по клавиатуре к веб-элементу управления.
        /// </summary>
        public int TabIndex
        {
            get { return tabIndex; }
            set { tabIndex = value; }
        }

        /// <summary>
        /// Возвращает признак фокуса. Означает возможность установки фокуса на клиентских контролов. 
        /// </summary>
        public bool TabStop
        {
            // The getter reports true only for an explicit non-negative index. The setter maps
            // true to -2 and false to -1.
            get { return tabIndex >= 0; }
            set { tabIndex = value ? -2 : -1; }
        }

        /// <summary>
        /// Возвращает список CSS стилей.
        /// </summary>
        public CssStyleCollection Style
        {
            get { return style; }
        }

        /// <summary>
        /// Возвращает или задает признак, указывающий, отображается ли элемент управления на странице. Если свойство принимает значение true, отображение страницы - активно.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
                // Visibility is mirrored into Style so the rendered style attribute follows the
                // Visible flag.
                Style.Visible = value;
            }
        }

        /// <summary>
        /// Определяет текст подсказки.
        /// </summary>
        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }

        public string TextColor
        {
            get { return Style.Color; }
            // Reading and writing go through Style.Color, so this property has no separate field.
            set { Style.Color = value; }
        }

        /// <summary>
        /// Определяет символ активации элемента.
        /// </summary>
        public char AccessKey
        {
            get { return accessKey; }
            set { accessKey = value; }
        }

        /// <summary>
        /// Дополнительное название CSS-класса.
        /// </summary>
        public string CssClass
        {
            get { return additionalCssClass; }
            set { additionalCssClass = value; }
        }

        /// <summary>
        /// Дополнительные CSS стили.
        /// </summary>
        public string CssStyle
        {
            get { return style.AdditionalValue; }
            set { style.AdditionalValue = value; }
        }

        /// <summary>
        /// Дополнительное название CSS-класса.
        /// </summary>
        private string additionalCssClass;

        /// <summary>
        /// Текст метки.
        /// </summary>
        private string label;

        /// <summary>
        /// Стиль метки.
        /// </summary>
        private string labelStyle;

        /// <summary>
        /// Псевдоним для отчета или целое выражение вычисления.
        /// </summary>
        private string reportField;

        /// <summary>
        /// Определяет символ активации элемента.
        /// </summary>
        private char accessKey;

        /// <summary>
        /// Текст подсказки.
        /// </summary>
        private string hint;

        /// <summary>
        /// Объект пользователя.
        /// </summary>
        private object tag;

        /// <summary>
        /// Название обработчика щелчка по метке.
        /// </summary>
        private string onLabelClick;

        /// <summary>
        /// Название обработчика, получающего значения от сервера.
        /// </summary>
        private string onDataBind;

        private string labelHint;

        #endregion

        #region События!

        /// <summary>
        /// Обработчик щелчка по метке.
        /// </summary>
        public string OnLabelClick
        {
            get { return onLabelClick; }
            set { onLabelClick = value; }
        }

        /// <summary>
        /// Описание метки.
        /// </summary>
        public string LabelHint
        {
            get { return labelHint; }
            set { labelHint = value; }
        }

        /// <summary>
        /// Обработчик, получающего значения от сервера.
        /// </summary>
        public string OnDataBind
        {
            get { return onDataBind; }
            set { onDataBind = value; }
        }
        #endregion
    }
}
