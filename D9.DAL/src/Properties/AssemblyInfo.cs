using System.Runtime.CompilerServices;

// D9.BLL calls internal members of the data classes (AreaTypeDAL.GetPath/CheckState/ChangeState,
// BizCredenceDAL), so the data layer shows its internals to it.
[assembly: InternalsVisibleTo("D9.BLL")]
