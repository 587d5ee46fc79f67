/*
 * Plain holder for one user's saved panel field settings, cached by PanelConfigDAL.
 */
namespace D9.DAL.GridConfig
{
    public class PanelConfigCache
    {
        public int UserID { get; set; }
        public string ElementID { get; set; }
        public string PopUpFields { get; set; }
        public string DesignFields { get; set; }
    }
}
