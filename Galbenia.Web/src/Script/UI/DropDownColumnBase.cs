/*
 * Defines grid columns with a drop-down filter. InitScript builds the client list from a single
 * source: a bound DataSource first, otherwise nested ListItem tags plus the ListItems string,
 * otherwise none. It then sends the field names, style, drop-down event and default value.
 * DropDownColumn sets a range filter, and ImageDropDownColumn ties the column width to the image
 * width.
 */
using System;
using System.Web.UI;

using Galbenia.Web.Script.Core;

namespace Galbenia.Web.Script.UI {
  /// <summary>
  /// 标题栏下拉筛选列
  /// </summary>
  public class DropDownColumnBase : Column, ITagWithListItems {
    private ListItemCollection items = new ListItemCollection();
    private object dataSource;
    private string dataValueField;
    private string dataTextField;
    private string listItems;
    private DropDownStyle dropDownStyle = DropDownStyle.DropDown;
    private string onDropDown;
    private object defaultValue;

    protected override void InitScript() {
      base.InitScript();

      // DataSource takes precedence, and nested items are then ignored. ConvertDataSource may
      // rewrite the two field names through ref, so the values sent below are the ones left after
      // conversion.
      if (dataSource != null) {
        AddScriptProperty("items", ListItemCollection.ConvertDataSource(dataSource, ref dataValueField, ref dataTextField));
      }
      else if (items.Count > 0 || !string.IsNullOrEmpty(listItems)) {
        dataValueField = ListItemCollection.ValueField;
        dataTextField = ListItemCollection.TextField;
        AddScriptProperty("items", ListItemCollection.GetScriptItems(items, listItems));
      }

      AddScriptProperty("dataValueField", dataValueField);
      AddScriptProperty("dataTextField", dataTextField);
      AddScriptProperty("dropDownStyle", dropDownStyle, DropDownStyle.DropDown);
      AddScriptEvent("dropDown", onDropDown);
      AddScriptProperty("defaultValue", defaultValue);
    }

    /// <summary>
    /// 当前项
    /// </summary>
    public ListItemCollection Items {
      get { return items; }
    }

    /// <summary>
    /// 输入列表项1=测试1,2=测试2,3=测试3,4=测试4
    /// </summary>
    public string ListItems {
      get { return listItems; }
      set { listItems = value; }
    }

    /// <summary>
    /// 绑定数据源, 可以是任意对象类型
    /// </summary>
    public object DataSource {
      get { return dataSource; }
      set { dataSource = value; }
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
    /// 默认值
    /// </summary>
    public object DefaultValue {
      get { return defaultValue; }
      set { defaultValue = value; }
    }
  }

  /// <summary>
  /// 下拉筛选列，显示文本
  /// </summary>
  [ChildType(new Type[] { }, TypeName="ListItem")]
  public class DropDownColumn : DropDownColumnBase {
    public DropDownColumn() {
      FilterType = DataFilterType.Range;
    }

    protected override string GetScriptTypeName() {
      return "DropDownColumn";
    }
  }

  public class ImageDropDownColumn : DropDownColumnBase {
    private int imageWidth;
    private int imageHeight;

    public ImageDropDownColumn() {
      // This goes through the property so Width is set too: 16 + 26 = 42.
      ImageWidth = 16;
    }

    protected override string GetScriptTypeName() {
      return "ImageDropDownColumn";
    }

    protected override void InitScript() {
      base.InitScript();
      AddScriptProperty("imageHeight", imageHeight, 0);
    }

    public int ImageWidth {
      get { return imageWidth; }
      // Width follows the image width plus 26 and replaces any Width set earlier; for example,
      // ImageWidth 20 gives Width 46.
      set {
        imageWidth = value;
        Width = value + 26;
      }
    }

    public int ImageHeight {
      get { return imageHeight; }
      set { imageHeight = value; }
    }
  }
}
