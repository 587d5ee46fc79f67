using System;
using D9.Interface.Model;

namespace D9.Model.BaseInfo
{
    /// <summary>
    /// 经手人实体
    /// </summary>
    public class EtypeModel : IModel
    {
        /// <summary>
        /// 经手人头表ID  
        /// </summary>
        public int ElyID { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string ElyCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string ElyName { get; set; }

        /// <summary>
        /// 拼音 
        /// </summary>
        public string Spell { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 出身日期
        /// </summary>
        public DateTime Birthday { get; set; }

        /// <summary>
        /// 身份证号 
        /// </summary>
        public string IdCard { get; set; }

        /// <summary>
        /// 家庭地址
        /// </summary>
        public string Addr { get; set; }

        /// <summary>
        /// 邮政编码
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 固定电话
        /// </summary>
        public string Tel { get; set; }

        /// <summary>
        /// 移动电话
        /// </summary>
        public string MTel { get; set; }

        /// <summary>
        /// 电子邮件
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// QQ
        /// </summary>
        public string QQ { get; set; }

        /// <summary>
        /// 入职日期
        /// </summary>
        public DateTime EntryDate { get; set; }

        /// <summary>
        /// 所属部门
        /// </summary>
        public int DeptId { get; set; }

        /// <summary>
        /// 离职日期
        /// </summary>
        public DateTime DemitDate { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Stt { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 类型 临时经手人或是默认的 Temp/Default
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 是否需要上传  1是 -1不是
        /// </summary>
        public int IsUpload { get; set; }

        /// <summary>
        /// 草稿表对应的仓库ID
        /// </summary>
        public int DraftWhsID { get; set; }
    }
}
