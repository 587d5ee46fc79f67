/*
 * Holds the trial-version notice as one shared string constant.
 */
namespace D9.BLL
{
    /// <summary>
    /// 狗消息集中
    /// </summary>
    public class DogMsg
    {
        public const string TryOut_Msg = "当前软件为试用版，为了不影响正常使用，请尽快联系厂家注册！\r\n\r\n联系电话：000-00000000\r\n\r\n 官方网址：http://www.vendor.example/";
    }
}
