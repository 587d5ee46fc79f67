/*
 * Carries one WhsPt row: its own WhsPtID, the WhsID it belongs to and a numeric WhsPtType, all
 * starting at zero. It also has a code, a name and a remark, which start empty.
 */
namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 描述：仓库分区
    /// 创建时间：2014-04-9
    /// </summary>
    public class KtypePtModel : Interface.Model.IModel
    {
        public int WhsPtID = default(int);

        public int WhsID = default(int);

        public int WhsPtType = default(int);

        public string WhsPtNO = string.Empty;

        public string WhsPtName = string.Empty;

        public string Remark = string.Empty;
    }
}
