namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 原样输出的脚本文字（如类型名、事件处理函数），序列化时不加引号、不转义。
    /// </summary>
    public sealed class RawText
    {
        private readonly string text;

        /// <summary>
        /// Text is stored as given, null included, and ToString returns it unchanged.
        /// </summary>
        public RawText(string text)
        {
            this.text = text;
        }

        public string Text
        {
            get { return text; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
