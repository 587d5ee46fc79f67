/*
 * Implements a tag whose only action is to run its body against the given writer.
 */
namespace Galbenia.Web.Script.Core
{
    using Galbenia.Web.Script;

    public class GalbeniaTag : Tag
    {
        /// <summary>
        /// 执行标签体
        /// </summary>
        /// <param name="writer"></param>
        public override void DoTag(HtmlTextWriter writer)
        {
            InvokeBody(writer);
        }
    }
}
