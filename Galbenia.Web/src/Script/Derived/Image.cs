namespace Galbenia.Web.Script.Derived {
    /// <summary>
    /// 标记库中以 "Image" 注册的图片标签。
    /// </summary>
    public class Image : Galbenia.Web.Script.UI.Image {
    }
}
