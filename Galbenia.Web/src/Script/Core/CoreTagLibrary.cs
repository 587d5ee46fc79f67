/*
 * Registers the core template tags under the names markup uses for them: basic elements, If, the
 * loop tags with Break, Choose/When/Otherwise, Switch/Case/Default, and MakeSkin. Each call ties
 * one name to one tag class, and all of it runs once in the constructor.
 */
namespace Galbenia.Web.Script.Core {

  /// <summary>
  /// 核心类
  /// </summary>
  public class CoreTagLibrary : TagLibrary {
		
		public CoreTagLibrary() {
			// 基础模板元素
			RegisterTag("Galbenia", typeof(GalbeniaTag));
			RegisterTag("Include", typeof(IncludeTag));
			RegisterTag("Set", typeof(SetTag));
			RegisterTag("Remove", typeof(RemoveTag));

			// 流程控制
			RegisterTag("If", typeof(IfTag));

			// 循环
			RegisterTag("For", typeof(ForTag));
			RegisterTag("ForEach", typeof(ForEachTag));
			RegisterTag("While", typeof(WhileTag));
			RegisterTag("Break", typeof(BreakTag));

			// 条件选择
			RegisterTag("Choose", typeof(ChooseTag));
			RegisterTag("When", typeof(WhenTag));
			RegisterTag("Otherwise", typeof(OtherwiseTag));
			RegisterTag("Switch", typeof(SwitchTag));
			RegisterTag("Case", typeof(CaseTag));
			RegisterTag("Default", typeof(DefaultTag));

			RegisterTag("MakeSkin", typeof(MakeSkin));
		}
  }
}
