namespace Galbenia.Web.Script {
    /// <summary>
    /// Cuid 高位（Hi）的来源
    /// </summary>
    public enum CuidHiMode {
        /// <summary>由产品通过 Cuid.RegisterHiGetter 注册的 ICuidHiGetter 给出</summary>
        Custom,
        /// <summary>由平台生成（单部署的产品）</summary>
        Galbenia,
        /// <summary>只在浏览器会话中使用的 Cuid</summary>
        BrowserSessionOnly
    }
}
