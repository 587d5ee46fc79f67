namespace D9.Common
{
    // The names are the keys that the pages put in pageParams and Context and that the
    // selector data classes read (SearchStr, PageNo, ParID ...), each the constant's own name.
    /// <summary>
    /// 基本资料与选择页面共用的参数名和上下文名
    /// </summary>
    public static class BaseInfoConst
    {
        public const string DefaultHeight = "DefaultHeight";
        public const string DefaultWidth = "DefaultWidth";
        public const string ExactSearchStr = "ExactSearchStr";
        public const string IsBill = "IsBill";
        public const string IsTree = "IsTree";
        public const string PageNo = "PageNo";
        public const string PageSize = "PageSize";
        public const string ParID = "ParID";
        public const string ReadOnly = "ReadOnly";
        public const string SearchStr = "SearchStr";
        public const string ShowSelect = "ShowSelect";
        public const string ShowStopped = "ShowStopped";
        public const string parID = "parID";
    }
}
