/*
 * Contract that receives a ChartParams object in order to set chart parameters on it.
 */
namespace Galbenia.Web.Script {
    public interface IChartParamsInit {
        void SetChartParams(ChartParams chartParams);
    }
}
