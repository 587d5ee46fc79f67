/*
 * Builds the tag library for content scripts by registering each supported tag type in the
 * constructor. The registrations cover page metadata, layout panels, labels, buttons and edits,
 * links, data-bound fields, grid and list views with their columns, tables, menus and media tags.
 * Registrations that pass a string give the tag name explicitly. Those that pass only a Type leave
 * the naming to TagLibrary.
 */
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
	public class ContentTagLibrary : TagLibrary
	{
		public ContentTagLibrary()
		{
			// Page, Label, Run and IMStatus are the only tags here registered under an explicit
			// name.
			RegisterTag("Page", typeof(PageTag));

			RegisterTag(typeof(Meta));
			RegisterTag(typeof(Image));
			
			RegisterTag(typeof(Title));
			
			// Layout
			RegisterTag(typeof(HPanel));
			RegisterTag(typeof(VPanel));
			RegisterTag(typeof(HSpacer));
			RegisterTag(typeof(VSpacer));
			
			// Text
			RegisterTag("Label", typeof(LabelTag));

			// Button
			RegisterTag(typeof(Button));

			// Edit
			RegisterTag(typeof(TextEdit));
			RegisterTag(typeof(PasswordEdit));
			
			// Typed edit variants are registered next to the plain text and password edits.
			RegisterTag(typeof(NumberEdit));
			RegisterTag(typeof(ButtonEdit));
			RegisterTag(typeof(SelectorEdit));
			RegisterTag(typeof(DateEdit));
			RegisterTag(typeof(DateTimeEdit));
			RegisterTag(typeof(TimeEdit));

			RegisterTag(typeof(SpinEdit));
			RegisterTag(typeof(DropDownEdit));
			RegisterTag(typeof(MemoEdit));

			// Both single choice tags and their list forms are registered.
			RegisterTag(typeof(CheckBox));
			RegisterTag(typeof(RadioButton));
			RegisterTag(typeof(CheckBoxList));
			RegisterTag(typeof(RadioButtonList));
			
			RegisterTag(typeof(FileEdit));
			RegisterTag(typeof(FileUpload));
			RegisterTag(typeof(HiddenField));
			RegisterTag(typeof(ImageButton));
			
			RegisterTag(typeof(ListBox));
			RegisterTag(typeof(ListItem));
			
			// Dialog style buttons are registered separately from the general Button tag.
			RegisterTag(typeof(OkButton));
			RegisterTag(typeof(CancelButton));
			RegisterTag(typeof(CloseButton));
			RegisterTag(typeof(OkCancelButton));
			RegisterTag(typeof(SpeedButton));
			
			RegisterTag(typeof(Hotkey));
			
			RegisterTag(typeof(Style));
			
			RegisterTag(typeof(HtmlPanel));
			RegisterTag(typeof(IFrame));
			
			// Container tags are registered together with the child tags they hold, here tabs and
			// tree nodes.
			RegisterTag(typeof(PageControl));
			RegisterTag(typeof(TabPage));

			RegisterTag(typeof(TreeView));
			RegisterTag(typeof(TreeNode));

			RegisterTag(typeof(VerificationCode));

			RegisterTag(typeof(Chart));
			
			// Run comes from the Core namespace, not from UI, and still gets its own name in this
			// content library.
			RegisterTag("Run", typeof(Core.RunTag));
			
			RegisterTag(typeof(VBlock));
			RegisterTag(typeof(HBlock));
			RegisterTag(typeof(Block));
			RegisterTag(typeof(Group));
			RegisterTag(typeof(Text));
			RegisterTag(typeof(Memo));
			RegisterTag(typeof(Panel));
			RegisterTag(typeof(PanelCaption));
			RegisterTag(typeof(PanelBody));
			RegisterTag(typeof(PanelTabs));
			RegisterTag(typeof(PanelTab));
			
			// Link variants are registered here, together with the command and parameter tags used
			// by LinkCommand.
			RegisterTag(typeof(Link));
			RegisterTag(typeof(MenuLink));
			RegisterTag(typeof(SetActiveMenuLink));
			RegisterTag(typeof(ImageLink));
			RegisterTag(typeof(LinkButton));
			RegisterTag(typeof(FloatHintLink));
			RegisterTag(typeof(FloatHint));
			RegisterTag(typeof(LinkCommand));
			RegisterTag(typeof(LinkCommandParam));

			// The Data-prefixed tags are the bound counterparts of the plain text, number, memo,
			// link and image tags.
			RegisterTag(typeof(DataText));
			RegisterTag(typeof(DataNumber));
			RegisterTag(typeof(DataTextEdit));
			RegisterTag(typeof(DataNumberEdit));
			RegisterTag(typeof(DataMemo));
			RegisterTag(typeof(DataLink));
			RegisterTag(typeof(DataImage));
			RegisterTag(typeof(DataFloatHint));
			RegisterTag(typeof(DataDate));
			RegisterTag(typeof(DataBookmark));
			
			RegisterTag(typeof(DataHidden));
			RegisterTag(typeof(DataNumberHidden));

			RegisterTag(typeof(DataCDATA));

			// GridView is registered with every column kind it can hold.
			RegisterTag(typeof(GridView));
			RegisterTag(typeof(Column));
			RegisterTag(typeof(RowNoColumn));
			RegisterTag(typeof(TextColumn));
			RegisterTag(typeof(MemoColumn));
			RegisterTag(typeof(DateColumn));
			RegisterTag(typeof(LinkColumn));
			RegisterTag(typeof(CheckBoxColumn));
			RegisterTag(typeof(RadioButtonColumn));
			RegisterTag(typeof(HiddenColumn));
			RegisterTag(typeof(ExpandableColumn));
			RegisterTag(typeof(CommandColumn));
			RegisterTag(typeof(HExpandCheckBoxColumn));

			// List-style views and their template come next, followed by the detail views.
			RegisterTag(typeof(ListView));
			RegisterTag(typeof(FloatView));
			RegisterTag(typeof(ListTemplate));
			RegisterTag(typeof(InstanceView));

			RegisterTag(typeof(DetailGridView));
			RegisterTag(typeof(DetailListView));

			RegisterTag(typeof(Br));
			RegisterTag(typeof(HR));

			// Table, row and cell tags are all registered so that each level can be written as its
			// own tag.
			RegisterTag(typeof(Table));
			RegisterTag(typeof(Tr));
			RegisterTag(typeof(Td));
			
			RegisterTag(typeof(HintMenu));
			RegisterTag(typeof(HintMenuItem));
			
			RegisterTag(typeof(RollBlock));
			RegisterTag(typeof(MusicPlayer));
			RegisterTag(typeof(HintBlock));

			RegisterTag(typeof(ImageSlide));
			
			RegisterTag(typeof(SilverlightHtmlPaint));

			// IMStatus is the last tag added, again under an explicit name.
			RegisterTag("IMStatus", typeof(IMStatusTag));
		}		
	}
}
