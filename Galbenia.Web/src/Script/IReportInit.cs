/*
 * Report setup hooks that add master fields and receive the ReportParams.
 */
namespace Galbenia.Web.Script {
    public interface IReportInit {
        void AddMasterFields(IHashObject fields);
        void SetReportParams(ReportParams reportParams);
    }
}
