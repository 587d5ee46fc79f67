using System.Runtime.CompilerServices;

// 业务层调用单据 DAL 的 internal 保存方法（如 BizCredenceDAL.SaveBillindex）
[assembly: InternalsVisibleTo("D9.BLL")]
