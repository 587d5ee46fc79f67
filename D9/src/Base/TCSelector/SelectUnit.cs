/*
 * Reads GoodsID from the page parameters and binds that goods' units, loaded through
 * SelectUnitDAL, to gridData. The Task is disposed as soon as the list is returned.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using D9.DAL;
using D9.DAL.BaseInfo.TCSelector;

namespace D9.Base.TCSelector
{
    public class SelectUnit : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            int GoodsID = Convert.ToInt32(pageParams["GoodsID"].ToString());
            Context["gridData"] = GetUnitData(GoodsID);
        }

        private IHashObjectList GetUnitData(int GoodsID)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                return new SelectUnitDAL().GetUnitData(GoodsID, task);
            }
        }
    }
}
