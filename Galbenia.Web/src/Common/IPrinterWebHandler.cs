/*
 * Contract a product implements to supply print information per report name.
 */
namespace Galbenia.Web.Common
{
    /// <summary>
    /// 云打印的产品接口：按报表名给出打印信息。
    /// </summary>
    public interface IPrinterWebHandler
    {
        PrintInfo GetPrintInfo(string reportName);
    }
}
