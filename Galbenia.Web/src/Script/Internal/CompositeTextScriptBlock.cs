namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 一段文本中依次出现的文字与表达式，按顺序输出（由 Parser 为 CompositeExpression 建立）。
	/// </summary>
	internal class CompositeTextScriptBlock : ScriptBlock
	{
	}
}
