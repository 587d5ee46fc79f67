using System;
using D9.Interface.DAL;
using D9.Interface.Model;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// The result a DAL call gives inside the BLL's database scope.
    /// </summary>
    internal static class ResultOf
    {
        internal static IResultData Run<Tdal, Tmodel>(BLLParent<Tdal, Tmodel> bll, Func<IResultData> work)
            where Tdal : IDataContext
            where Tmodel : IModel
        {
            return bll.CreateDbHelper(work);
        }

        /// <summary>
        /// A successful result holding the data a DAL query gives.
        /// </summary>
        internal static IResultData Data<Tdal, Tmodel>(BLLParent<Tdal, Tmodel> bll, Func<object> query)
            where Tdal : IDataContext
            where Tmodel : IModel
        {
            return Run(bll, () => new ResultData { Data = query(), IsSuccess = true });
        }
    }
}
