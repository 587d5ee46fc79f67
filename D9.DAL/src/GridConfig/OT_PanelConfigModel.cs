using D9.Interface.Model;

namespace D9.DAL.GridConfig
{
    /// <summary>
    /// One row of OT_PanelConfig, keyed by ElyID and ElementID.
    /// </summary>
    public class OT_PanelConfigModel : IModel
    {
        /// <summary>
        /// 绑定用户的等级
        /// </summary>
        public int ElyID { get; set; }

        /// <summary>
        /// 页面ID
        /// </summary>
        public string ElementID { get; set; }

        /// <summary>
        /// 操作弹出框
        /// </summary>
        public string PopUpFields { get; set; }

        /// <summary>
        /// 设计弹出框里面
        /// </summary>
        public string DesignFields { get; set; }
    }
}
