/*
 * Returns the name for a whsID from TCPTtypeDAL, read inside CreateDbHelper.
 */
using D9.DAL.BaseInfo.TCSelector;
using D9.Interface.Model;
using StructureMap;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Model.BaseInfo;
using Galbenia.Web;

namespace D9.BLL.BaseInfo.TCSelector.TCPTtypeBLL
{
    [Pluggable("TCPTtypeBLL")]
    [AutoCreateDAL]
    public class TCPTtypeBLL : BLLParent<TCPTtypeDAL, KtypePtModel>
    {
        public string GetWhsName(int whsID)
        {
            // An empty string comes back if the delegate assigns nothing.
            string whsName = "";
            CreateDbHelper(delegate(Task db) { whsName = DAL.GetWhsName(whsID); });

            return whsName;
        }
    }
}
