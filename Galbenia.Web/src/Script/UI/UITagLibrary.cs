/*
 * Registers the tag classes that script pages may use, so the script parser can map an element
 * name to the class that handles it. Every registration happens in the constructor, so a new
 * instance is fully populated once construction returns. Most tags are registered by type alone. A
 * few pass an explicit name first, which binds element names that differ from the class, such as
 * Page, Label, Object, WebService, Run, ReportAction, Field and IMStatus.
 */
using System;
using Galbenia.Web.Script.Core;
using Galbenia.Web.Handlers;
using Galbenia.Web.Script.Actions;
using Galbenia.Web.Script.Content;
using Galbenia.Web.Script.Derived;

using Image = Galbenia.Web.Script.Derived.Image;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 将同一Assembly中的所有Tag标签注册到Carpa.GalbeniaScript解析系统中以实现可以解释执行。
    /// </summary>
    public class UITagLibrary : TagLibrary
    {
        /// <summary>
        /// Registrations are grouped roughly by kind: page-level tags, editors, lists, grids and
        /// columns, panels, buttons and menus, toolbars, navigation, media, actions, blocks and
        /// data templates.
        /// </summary>
        public UITagLibrary()
        {
            // Markup writes Page, Label and Object, which map to PageTag, LabelTag and ObjectTag.
            this.RegisterTag("Page", typeof(PageTag));
            this.RegisterTag(typeof(Script));
            this.RegisterTag(typeof(Meta));
            this.RegisterTag("Label", typeof(LabelTag));
            this.RegisterTag(typeof(Title));
            this.RegisterTag(typeof(TextLabel));
            this.RegisterTag(typeof(HSpacer));
            this.RegisterTag(typeof(VSpacer));
            this.RegisterTag(typeof(SDIPanel));
            this.RegisterTag(typeof(MDIPanel));
            this.RegisterTag(typeof(Button));
            // Editor controls: text, search, password, number, date and time, color, spin,
            // drop-down, memo and file editors.
            this.RegisterTag(typeof(TextEdit));
            this.RegisterTag(typeof(SearchEdit));
            this.RegisterTag(typeof(PasswordEdit));
            this.RegisterTag(typeof(NumberEdit));
            this.RegisterTag(typeof(ButtonEdit));
            this.RegisterTag(typeof(SelectorEdit));
            this.RegisterTag(typeof(DateEdit));
            this.RegisterTag(typeof(ColorEdit));
            this.RegisterTag(typeof(MonthEdit));
            this.RegisterTag(typeof(DateLimitEdit));
            this.RegisterTag(typeof(DateTimeEdit));
            this.RegisterTag(typeof(TimeEdit));
            this.RegisterTag(typeof(SpinEdit));
            this.RegisterTag(typeof(DropDownEdit));
            this.RegisterTag(typeof(ImageDropDownEdit));
            this.RegisterTag(typeof(ColorDropDownEdit));
            this.RegisterTag(typeof(MemoEdit));
            this.RegisterTag(typeof(CheckBoxList));
            this.RegisterTag(typeof(RadioButtonList));
            this.RegisterTag(typeof(FileEdit));
            this.RegisterTag(typeof(FileUpload));
            this.RegisterTag(typeof(MultiFileUpload));
            this.RegisterTag(typeof(HiddenField));
            this.RegisterTag(typeof(ImageButton));
            this.RegisterTag(typeof(CheckBox));
            this.RegisterTag(typeof(RadioButton));
            this.RegisterTag(typeof(ListItem));
            this.RegisterTag(typeof(ListBox));
            // The grid and tree grid, followed by the column types they hold.
            this.RegisterTag(typeof(Grid));
            this.RegisterTag(typeof(TreeGrid));
            this.RegisterTag(typeof(Column));
            this.RegisterTag(typeof(TextColumn));
            this.RegisterTag(typeof(NumberColumn));
            this.RegisterTag(typeof(PercentColumn));
            this.RegisterTag(typeof(DateColumn));
            this.RegisterTag(typeof(DateTimeColumn));
            this.RegisterTag(typeof(SelectorColumn));
            this.RegisterTag(typeof(CheckBoxColumn));
            this.RegisterTag(typeof(DropDownColumn));
            this.RegisterTag(typeof(HyperLinkColumn));
            this.RegisterTag(typeof(ButtonColumn));
            this.RegisterTag(typeof(DynamicButtonColumn));
            this.RegisterTag(typeof(MemoColumn));
            this.RegisterTag(typeof(DynamicColumn));
            this.RegisterTag(typeof(MultiSelectColumn));
            this.RegisterTag(typeof(MultiCheckBoxColumn));
            this.RegisterTag(typeof(ExpandColumn));
            this.RegisterTag(typeof(RowDeleteColumn));
            this.RegisterTag(typeof(ImageColumn));
            this.RegisterTag(typeof(ImageListColumn));
            this.RegisterTag(typeof(GraphicColumn));
            this.RegisterTag(typeof(SearchEditColumn));
            // The pager, then the panel and layout containers.
            this.RegisterTag(typeof(Pager));
            this.RegisterTag(typeof(HPanel));
            this.RegisterTag(typeof(VPanel));
            this.RegisterTag(typeof(PanelContainer));

            this.RegisterTag(typeof(FlowPanel));

            // Dialog and action buttons, followed by menus, hotkeys and styles.
            this.RegisterTag(typeof(OkButton));
            this.RegisterTag(typeof(CancelButton));
            this.RegisterTag(typeof(CloseButton));
            this.RegisterTag(typeof(OkCancelButton));
            this.RegisterTag(typeof(SpeedButton));
            this.RegisterTag(typeof(PrintButton));
            this.RegisterTag(typeof(MenuBar));
            this.RegisterTag(typeof(MenuItem));
            this.RegisterTag(typeof(DynamicMenu));
            this.RegisterTag(typeof(PopupMenu));
            this.RegisterTag(typeof(Hotkey));
            this.RegisterTag(typeof(Style));
            this.RegisterTag(typeof(HtmlPanel));
            this.RegisterTag(typeof(HtmlLabel));
            // A comes from the Doc namespace and is written fully qualified, because none of the
            // using directives covers Galbenia.Web.Script.Doc.
            this.RegisterTag(typeof(Galbenia.Web.Script.Doc.A));
            // Resolves through the alias at the top of the file to
            // Galbenia.Web.Script.Derived.Image, not to any other Image type.
            this.RegisterTag(typeof(Image));
            // Frames, page and tab containers, and tree controls.
            this.RegisterTag(typeof(IFrame));
            this.RegisterTag(typeof(PageControl));
            this.RegisterTag(typeof(DockPageControl));
            this.RegisterTag(typeof(TabPage));
            this.RegisterTag(typeof(TabContainer));
            this.RegisterTag(typeof(TreeView));
            this.RegisterTag(typeof(TreeNode));
            this.RegisterTag(typeof(LazyTree));
            this.RegisterTag(typeof(NavTreeView));
            this.RegisterTag(typeof(NavTreeNode));
            this.RegisterTag(typeof(ServerStatus));
            // The Object element maps to ObjectTag.
            this.RegisterTag("Object", typeof(ObjectTag));
            // Printing-related tags.
            this.RegisterTag(typeof(CPrintOCX));
            this.RegisterTag(typeof(CPrintWriteData));
            this.RegisterTag(typeof(BarcodePrint));
            this.RegisterTag(typeof(PosPrint));
            this.RegisterTag(typeof(Feedback));
            this.RegisterTag(typeof(ServerRedirect));
            // Toolbar containers and the items placed on them.
            this.RegisterTag(typeof(ToolBar));
            this.RegisterTag(typeof(ToolButton));
            this.RegisterTag(typeof(ToolSeperator));
            this.RegisterTag(typeof(ToolSpacer));
            this.RegisterTag(typeof(ToolImage));
            this.RegisterTag(typeof(ToolSpeedButton));
            this.RegisterTag(typeof(LargeToolBar));
            this.RegisterTag(typeof(LargeToolButton));
            this.RegisterTag(typeof(ToolTextButton));
            this.RegisterTag(typeof(ToolDropDownBox));
            this.RegisterTag(typeof(ToolText));
            this.RegisterTag(typeof(ToolLink));
            this.RegisterTag(typeof(ControlItem));
            this.RegisterTag(typeof(CustomToolBar));
            // The status bar, then the navigation bar with its groups and items.
            this.RegisterTag(typeof(StatusBar));
            this.RegisterTag(typeof(NavBar));
            this.RegisterTag(typeof(NavGroup));
            this.RegisterTag(typeof(SmallNavItem));
            this.RegisterTag(typeof(LargeNavItem));
            this.RegisterTag(typeof(CustomNavGroup));
            // Rich editors, verification code, charts, calendars and media players.
            this.RegisterTag(typeof(HtmlEditor));
            this.RegisterTag(typeof(VerificationCode));
            this.RegisterTag(typeof(Chart));
            this.RegisterTag(typeof(Scheduler));
            this.RegisterTag(typeof(Calendar));
            this.RegisterTag(typeof(FlashChart));
            this.RegisterTag(typeof(ECharts));
            this.RegisterTag(typeof(MediaPlayer));
            this.RegisterTag(typeof(Silverlight));

            // Non-visual tags. WebService and Run map to WebServiceTag and Core.RunTag. The
            // Actions classes Report and ReportField are exposed as ReportAction and Field, while
            // MasterFields and DetailFields keep their type registration.
            this.RegisterTag("WebService", typeof(WebServiceTag));
            this.RegisterTag("Run", typeof(Galbenia.Web.Script.Core.RunTag));
            this.RegisterTag("ReportAction", typeof(Galbenia.Web.Script.Actions.Report));
            this.RegisterTag(typeof(Galbenia.Web.Script.Actions.MasterFields));
            this.RegisterTag(typeof(Galbenia.Web.Script.Actions.DetailFields));
            this.RegisterTag("Field", typeof(Galbenia.Web.Script.Actions.ReportField));

            // Layout blocks from the Content namespace.
            this.RegisterTag(typeof(Galbenia.Web.Script.Content.HBlock));
            this.RegisterTag(typeof(Galbenia.Web.Script.Content.Block));
            this.RegisterTag(typeof(Galbenia.Web.Script.Content.VBlock));

            // Drop-down columns for images and colors.
            this.RegisterTag(typeof(ImageDropDownColumn));
            this.RegisterTag(typeof(ColorDropDownColumn));

            this.RegisterTag(typeof(Galbenia.Web.Script.Content.MusicPlayer));
            this.RegisterTag(typeof(ProgressBar));
            this.RegisterTag(typeof(ImageCropper));

            // Hint, popup and inner blocks.
            this.RegisterTag(typeof(HintBlock));
            this.RegisterTag(typeof(PopupBlock));
            this.RegisterTag(typeof(InnerBlock));

            this.RegisterTag(typeof(VSplitter));
            this.RegisterTag(typeof(HSplitter));

            // IMStatusTag is exposed as IMStatus, registered next to its grid column,
            // IMStatusColumn.
            this.RegisterTag("IMStatus", typeof(IMStatusTag));
            this.RegisterTag(typeof(IMStatusColumn));

            this.RegisterTag(typeof(DropDownCheckBoxList));

            // ListView, then ListTemplate and the Data* elements placed inside it.
            this.RegisterTag(typeof(ListView));

            this.RegisterTag(typeof(ListTemplate));
            this.RegisterTag(typeof(DataIndex));
            this.RegisterTag(typeof(DataText));
            this.RegisterTag(typeof(DataImage));
            this.RegisterTag(typeof(DataNumber));
            this.RegisterTag(typeof(DataTextEdit));
            this.RegisterTag(typeof(DataNumberEdit));
            this.RegisterTag(typeof(DataCheckBox));
        }
    }
}
