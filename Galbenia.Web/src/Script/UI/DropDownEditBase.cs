/*
 * Holds the shared list plumbing for drop-down edits. ListItemCollection turns nested ListItem
 * tags, a comma string of "value=text" pieces, or a bound data source into the list sent to client
 * script. ListItem tags add themselves to the nearest enclosing ITagWithListItems.
 * DropDownEditBase runs its body after its own end render so those children execute, and
 * InitScript sends the items, field names, selection, value and display options. The subclasses
 * change the script type name and, for the image variant, the input type, src and width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;

using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.UI {

  /// <summary>
  /// 自定义下拉框共用的列表项集合
  /// </summary>
  public sealed class ListItemCollection : List<ListItem> {
    /// <summary>
    /// These names match the fields of _ScriptListItem, so items built by GetScriptItems are read
    /// with them as dataValueField and dataTextField.
    /// </summary>
    public const string ValueField = "value";
    public const string TextField = "text";

    /// <summary>
    /// 创建可供脚本使用的List项目
    /// </summary>
    internal static object[] GetScriptItems(ListItemCollection items, string listItems) {
      int itemsCount = items.Count;
      int lstItemsCount = 0;
      string[] lstItems = null;

      if (!string.IsNullOrEmpty(listItems)) {
        // Only the whole string is trimmed, so spaces around single pieces stay in the text,
        // though int.TryParse accepts them around a number. Text after a second '=' is dropped:
        // "a=b=c" gives the text "b".
        listItems = listItems.Trim();
        lstItems = listItems.Split(',');
        lstItemsCount = lstItems.Length;
      }

      object[] scriptItems = new object[itemsCount + lstItemsCount];
      for (int i = 0; i < itemsCount; i++) {
        ListItem li = items[i];
        scriptItems[i] = new _ScriptListItem(li.Value, li.Text);
      }

      for (int i = 0; i < lstItemsCount; i++) {
        string item = lstItems[i];
        string[] words = item.Split('=');
        object value;
        string text;

        if (words.Length < 2) {
          // i counts within the string only, not past the nested items, so "C" in the example
          // above gets 2, not 3.
          value = i;
          text = item;
        }
        else {
          string val = words[0];
          int valInt;
          if (int.TryParse(val, out valInt)) {
            value = valInt;
          }
          else {
            value = val;
          }
          text = words[1];
        }

        scriptItems[itemsCount + i] = new _ScriptListItem(value, text);
      }

      return scriptItems;
    }

    /// <summary>
    /// 转换数据源
    /// </summary>
    internal static object ConvertDataSource(object dataSource, ref string dataValueField, ref string dataTextField) {
      if (dataSource is DataTable) {
        // A DataTable needs DataValueField. DataTextField falls back to it, in which case each row
        // holds a single key.
        if (string.IsNullOrEmpty(dataValueField)) {
          throw new MissingAttributeException("DataValueField");
        }
        if (string.IsNullOrEmpty(dataTextField)) {
          dataTextField = dataValueField;
        }

        DataTable dataTable = (DataTable)dataSource;
        ArrayList dataArray = new ArrayList(dataTable.Rows.Count);
        foreach (DataRow dataRow in dataTable.Rows) {
          Dictionary<string, object> row = new Dictionary<string, object>();
          row[dataValueField] = dataRow[dataValueField];
          row[dataTextField] = dataRow[dataTextField];
          dataArray.Add(row);
        }
        return dataArray;
      }
      else if (dataSource is IDictionary) {
        // Dictionary rows use the fixed names: the key, turned into a string, becomes the value,
        // and the entry value becomes the text.
        dataValueField = ValueField;
        dataTextField = TextField;

        IDictionary dictionary = (IDictionary)dataSource;
        ArrayList dataArray = new ArrayList(dictionary.Count);
        foreach (DictionaryEntry entry in dictionary) {
          Dictionary<string, object> row = new Dictionary<string, object>();
          row[dataValueField] = entry.Key.ToString();
          row[dataTextField] = entry.Value;
          dataArray.Add(row);
        }
        return dataArray;
      }
      else if (dataSource is ICollection<string>) {
        // Each string becomes the text, with its 0-based position as the value: ["red","blue"]
        // gives (0,"red") and (1,"blue").
        dataValueField = ValueField;
        dataTextField = TextField;

        ICollection<string> collection = (ICollection<string>)dataSource;
        ArrayList dataArray = new ArrayList(collection.Count);
        int i = 0;
        foreach(string item in collection) {
          Dictionary<string, object> row = new Dictionary<string, object>();
          row[dataValueField] = i;
          row[dataTextField] = item;
          dataArray.Add(row);
          i ++;
        }

        return dataArray;
      }

      return dataSource;
    }

    /// <summary>
    /// A plain carrier for one list entry; its public field names are the ValueField and TextField
    /// constants.
    /// </summary>
    public class _ScriptListItem {
      public object value;
      public string text;

      public _ScriptListItem(object value, string text) {
        this.value = value;
        this.text = text;
      }
    }
  }

  /// <summary>
  /// 表示ITagWithListItems中一个列表项
  /// </summary>
  public class ListItem : Tag {
    private string text;
    private object value;
    private bool selected;

    /// <summary>
    /// Text is required, while Value may be null. The tag writes no output; it only appends itself
    /// to the Items of the nearest ITagWithListItems ancestor, and it fails outside one.
    /// </summary>
    public override void DoTag(HtmlTextWriter writer) {
      if (text == null) {
        throw new MissingAttributeException("Text");
      }

      ITagWithListItems parent = (ITagWithListItems)FindAncestorWithType(typeof(ITagWithListItems));
      if (parent == null) {
        throw new ScriptTagException("This tag must be enclosed inside a ITagWithListItems tag");
      }
      
      parent.Items.Add(this);
    }

    public string Text {
      get { return text; }
      set { text = value; }
    }

    public object Value {
      get { return value; }
      set { this.value = value; }
    }

    public string ValueAsString {
      get { return value == null ? null : value.ToString(); }
    }

    public bool Selected {
      get { return selected; }
      set { selected = value; }
    }
  }

  /// <summary>
  /// 带下拉框的自定义编辑框的基类
  /// </summary>
  public class DropDownEditBase : ButtonEditBase, ITagWithListItems {
    private ListItemCollection items = new ListItemCollection();
    private int selectedIndex = -1;
    private object dataSource;
    private string listItems;
    private string dataValueField;
    private string dataTextField;
    private int dropDownRows = 10;
    private DropDownStyle dropDownStyle = Settings.DropDownStyle;
    private string onDropDown;
    private object value;
    private ValueType valueType = ValueType.Default;
    private string _enabledField;

    /// <summary>
    /// The body runs after the base end render, and nested ListItem tags add themselves to Items
    /// while it runs.
    /// </summary>
    protected override void EndRender(HtmlTextWriter writer) {
      base.EndRender(writer);
      InvokeBody(writer);
    }

    protected override void InitScript() {
      base.InitScript();

      // The source order matches the drop-down column, with two differences. The items property is
      // always sent, as an empty array when there is nothing. The field names are forced to
      // value/text only when that array is non-empty.
      if (dataSource != null) {
        AddScriptProperty("items", ListItemCollection.ConvertDataSource(dataSource, ref dataValueField, ref dataTextField));
      }
      else {
        object[] scriptItems = ListItemCollection.GetScriptItems(items, listItems);
        if (scriptItems.Length > 0) {
          dataValueField = ListItemCollection.ValueField;
          dataTextField = ListItemCollection.TextField;
        }
        AddScriptProperty("items", scriptItems);
      }

      AddScriptProperty("dataValueField", dataValueField);
      AddScriptProperty("dataTextField", dataTextField);

      AddScriptProperty("selectedIndex", SelectedIndex, -1);
      AddScriptProperty("value", value);
      AddScriptProperty("dropDownRows", dropDownRows, 10);
      AddScriptProperty("dropDownStyle", dropDownStyle, DropDownStyle.DropDown);

      AddScriptEvent("dropDown", onDropDown);

      AddScriptProperty("valueType", valueType, ValueType.Default);
      AddScriptProperty("enabledField", _enabledField);
    }

    /// <summary>
    /// 根据这个字段来判断，记录是否可编辑
    /// </summary>
    public string EnabledField {
      get { return _enabledField; }
      set { _enabledField = value; }
    }

    /// <summary>
    /// 当前项
    /// </summary>
    public ListItemCollection Items {
      get { return items; }
    }

    /// <summary>
    /// 当前选择的项的下标 -1为未选择
    /// </summary>
    public int SelectedIndex {
      get { return selectedIndex; }
      set { selectedIndex = value; }
    }

    /// <summary>
    /// 当前选择的项的值.
    /// </summary>
    public object Value {
      get { return value; }
      set { this.value = value; }
    }

    /// <summary>
    /// 绑定数据源, 可以是任意对象类型
    /// </summary>
    public object DataSource {
      get { return dataSource; }
      set { dataSource = value; }
    }

    /// <summary>
    /// 输入列表项1=测试1,2=测试2,3=测试3,4=测试4
    /// </summary>
    public string ListItems {
      get { return listItems; }
      set { listItems = value; }
    }

    /// <summary>
    /// 数据值的字段名
    /// </summary>
    public string DataValueField {
      get { return dataValueField; }
      set { dataValueField = value; }
    }

    /// <summary>
    /// 数据文本的字段名
    /// </summary>
    public string DataTextField {
      get { return dataTextField; }
      set { dataTextField = value; }
    }

    /// <summary>
    /// 下拉框行数
    /// </summary>
    public int DropDownRows {
      get { return dropDownRows; }
      set { dropDownRows = value; }
    }

    /// <summary>
    /// 下拉样式
    /// </summary>
    public DropDownStyle DropDownStyle {
      get { return dropDownStyle; }
      set { dropDownStyle = value; }
    }

    /// <summary>
    /// 事件：下拉之前
    /// </summary>
    public string OnDropDown {
      get { return onDropDown; }
      set { onDropDown = value; }
    }

    /// <summary>
    /// 以什么类型返回值
    /// </summary>
    public ValueType ValueType {
      get { return valueType; }
      set { valueType = value; }
    }
  }

  /// <summary>
  /// 下拉编辑框
  /// </summary>
  [ChildType(new Type[] { }, TypeName="ListItem")]
  public class DropDownEdit : DropDownEditBase {
    protected override string GetScriptTypeName() {
      return "DropDownEdit";
    }

    protected override void InitScript() {
      base.InitScript();
    }
  }

  public class ImageDropDownEdit : DropDownEditBase {
    private int imageWidth;
    private int imageHeight;

    public ImageDropDownEdit() {
      // This runs the ImageWidth setter, so Width becomes 16 + 25 = 41.
      ImageWidth = 16;
    }

    protected override string GetInputTypeName() {
      return "image";
    }

    protected override void EndRender(HtmlTextWriter writer) {
      // Writes a blank image as src before the base end render, since the input type is "image".
      writer.WriteSrcAttribute(Page.GetGalbeniaWebResourceUrl("skins/blank.gif"));

      base.EndRender(writer);
    }

    protected override string GetScriptTypeName() {
      return "ImageDropDownEdit";
    }

    protected override void InitScript() {
      base.InitScript();
      AddScriptProperty("imageHeight", imageHeight, 0);
    }

    public int ImageWidth {
      get { return imageWidth; }
      // Width follows the image width plus 25, one less than ImageDropDownColumn, and replaces any
      // earlier Width.
      set {
        imageWidth = value;
        Width = value + 25;
      }
    }

    public int ImageHeight {
      get { return imageHeight; }
      set { imageHeight = value; }
    }
  }
}
