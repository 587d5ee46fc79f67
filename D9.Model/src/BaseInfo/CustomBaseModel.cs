/*
 * Carries CustID, CustTypeID, CustCode and CustName; both strings start empty and both ids start
 * at zero.
 */
namespace D9.Model.BaseInfo
{
    public class CustomBaseModel : Interface.Model.IModel
    {
        public int CustID;
        public int CustTypeID;
        public string CustCode = string.Empty;
        public string CustName = string.Empty;
    }
}
