/*
 * Serves an entry form for adding price tracking rows; it has no grid of its own, since DataSource
 * returns null. SaveData and GetGoodsUnit each open a Task, pass a fresh result object by ref to
 * PriceTrailDAL to fill in, and return it after the Task is disposed.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using StructureMap;

namespace D9.Report.Sale
{
    [NeedLogin]
    public class PriceTrackAdd : ReportParent
    {
        public override void InitializeContext()
        {
           
        }
        [WebMethod]
        public IResultData SaveData(IHashObject rowData) 
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            using (var task = new Task(ConnectionString()))
            {
                var m = new PriceTrailDAL(task);
                // PriceTrailDAL fills result through the ref parameter, so its success flag and
                // data come only from there.
                m.SaveRowData(rowData, ref result);
            }
            return result;
        }
        public override IPagerDataSource DataSource(string conString)
        {
            return null;
        }

        public override void InitializeQuery(Task task)
        {
           

        }
        [WebMethod]
        public IResultData GetGoodsUnit(object goodsID)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            int gNo = 0;
            // If goodsID's text is not an integer, the lookup is skipped and the caller gets the
            // result exactly as the container created it.
            if (int.TryParse(goodsID.ToString(),out gNo))
            {
                using (var task = new Task(ConnectionString()))
                {
                    var m = new PriceTrailDAL(task);
                    m.GetGoodsUnit(gNo, ref result);
                }
            }
            
            return result;
            
        }

        protected override int GetMenuId()
        {
            return 0;
        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }
    }
}
