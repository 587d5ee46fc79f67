using System;
using System.Collections.Generic;

namespace D9.Model.Bill
{
    /// <summary>
    /// One bill's approval record. listStep is created empty and is never null. Each BillAuditStep
    /// has Status 1 for rejected, 2 for in progress and 3 for done, and AuditType 1 for an
    /// organisation or 2 for a role. StepReason must be supplied whenever a reject is performed on
    /// a setup that has reject nodes. SignElyID and SignStatus are only passed in by the first
    /// step, when detail records are copied into the main record. SpecElyID restricts processing to
    /// that one organisation's tasks. BillAuditEly.ElyID is typed object, so callers convert it
    /// themselves.
    /// </summary>
    public class AuditingBill
    {
        /// <summary>
        /// 审核记录ID
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 本张单据编号
        /// </summary>
        public long BillNo { get; set; }
        /// <summary>
        /// 本张单据类型
        /// </summary>
        public int BillTypeID { get; set; }
        /// <summary>
        /// 单据审核总级次
        /// </summary>
        public string AuditingLevels { get; set; }
        /// <summary>
        /// 本张单据是否需要审核
        /// </summary>
        public int IfAudit { get; set; }
       
        /// <summary>
        /// 【配合审核记录明细表转存成审核主表记录，并且更新审核次表记录时候使用，只有第一步的单位可以传入】
        /// 【审核人当前审核后的级别】
        /// </summary>
        public int SignElyID { get; set; }
        /// <summary>
        /// 【配合审核记录明细表转存成审核主表记录，并且更新审核次表记录时候使用，只有第一步的单位可以传入】、
        /// 【审核状态】
        /// </summary>
        public int SignStatus { get; set; }

        /// <summary>
        /// 【特指审核机构，只处理机构的任务】
        /// </summary>
        public int SpecElyID { get; set; }

        /// <summary>
        /// 【审核设置的主表ID】（界面填充使用）
        /// </summary>
        public int AuditSetID { get; set; }

        /// <summary>
        /// 审核从表集合
        /// </summary>
        public List<BillAuditStep> listStep = new List<BillAuditStep>();
    }
    /// <summary>
    /// 单张单据审核流程次表
    /// </summary>
    public class BillAuditStep
    {
        /// <summary>
        /// 流程次表ID
        /// </summary>
        public int SetDID { get; set; }
        /// <summary>
        /// 本条单据审核ID
        /// (根据StepID结合BillNo查出审核但步骤的执行记录表)
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 本条单据审核设置ID
        /// </summary>
        public int AuditingID { get; set; }

        /// <summary>
        /// 步骤ID（是BillAuditSetD中对应的）
        /// </summary>
        public int StepID { get; set; }

        /// <summary>
        /// 步骤名称
        /// </summary>
        public string SetpName { get; set; }

        /// <summary>
        /// 步骤类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 步骤级别
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 【可选】对于审核设置存在驳回节点的，每次执行审核{驳回}操作的时候，该属性必传
        /// </summary>
        public string StepReason { get; set; }

        /// <summary>
        /// 记录该步骤下单据的审核记录
        /// {1 拒绝；2 处理中；3 完成}
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        ///该步骤的类型 1 机构； 2 角色
        /// </summary>
        public int AuditType { get; set; }

        /// <summary>
        /// 步骤下的机构及角色集合
        /// </summary>
        public List<BillAuditEly> listEly = new List<BillAuditEly>();
    }
    /// <summary>
    /// 步骤下的审核机构
    /// </summary>
    public class BillAuditEly
    {
        /// <summary>
        /// 机构id
        /// </summary>
        public object ElyID { get; set; }
    }
    /// <summary>
    /// 驳回原因枚举对象
    /// </summary>
    public class AuditStepReason
    {
        /// <summary>
        /// 常用项对象对象
        /// </summary>
        public SysSet.AuditItem AuditItem { get; set; }
        /// <summary>
        /// 回复批示文本
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// 常用批示数量
        /// </summary>
        public string ReasonCount { get; set; }
    }
    /// <summary>
    /// 审核属性值
    /// </summary>
    public class BillAuditCheckDetail
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 单位ID
        /// </summary>
        public int UnitID { get; set; }
        /// <summary>
        /// 含税价
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal BSQty { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public int WhsID { get; set; }
        /// <summary>
        /// 赠品标志
        /// </summary>
        public bool Gift { get; set; }
        /// <summary>
        /// 不含税价
        /// </summary>
        public decimal Price { get; set; }
    }
    /// <summary>
    /// 审核信息
    /// </summary>
    public class BillAuditCheck
    {
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 收付总价
        /// </summary>
        public decimal PayRecTotal { get; set; }
        /// <summary>
        /// 往来
        /// </summary>
        public int BTypeID { get; set; }

        /// <summary>
        /// 单据明细
        /// </summary>
        public List<BillAuditCheckDetail> listCheckDetail = new List<BillAuditCheckDetail>();
      
    }
}
