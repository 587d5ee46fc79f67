/*
 * Runs a delegate and turns any exception it throws into an IResultInfo instead of letting it
 * propagate. The result object is taken from StructureMap's ObjectFactory before the call. On
 * success the delegate's own result is returned; otherwise Code and Msg are filled according to
 * the kind of exception.
 */
using D9.Interface.Model;
using StructureMap;
using System;

namespace D9.Model.CustomException
{
    public class TryResult
    {
        public delegate IResultInfo Execute();

        public static IResultInfo Action(Execute excute)
        {
            IResultInfo result = ObjectFactory.GetInstance<IResultInfo>();

            try
            {
                return excute();
            }
            #region 自定义异常捕获处理

            //针对与提示信息的异常
            catch (TipInfoException tipex)
            {
                // TipInfoException has to be caught before its base MyCustomException, or the base
                // clause would swallow it. It is reported with its own code and plain message and
                // is not logged.
                string errMsg = string.Format("{0}", tipex.Message);
                result.Code = tipex.Code;
                result.Msg = errMsg;
                return result;
            }
            #region 针对错误信息的异常
            catch (MyCustomException mex)
            {
                string errMsg = string.Format("{0}", mex.Message);
                //若是错误信息的异常，需将错误ID附在信息中
                if (mex is ErrorInfoException)
                {
                    // Only ErrorInfoException messages carry the ExceptionID, giving text such as
                    // "message,SourceID:" followed by the GUID that was also written to the log.
                    errMsg += string.Format(",SourceID:{0}", mex.ExceptionID);
                }

                //记录日志
                ThrowException.WriteLog(mex.ExceptionID, mex, mex.EType);

                result.Code = mex.Code;
                result.Msg = errMsg;
                return result;
            }
            #endregion

            #endregion

            #region .NET内置异常
            //内置异常转换,这样捕获所有异常就可以做到组件与.net 无关，下层异常统一处理
            catch (Exception ex)
            {
                // A .NET exception gets a fresh ID that appears only in the log. The caller sees a
                // fixed code and the exception message.
                string eid = Guid.NewGuid().ToString();
                string errMsg = "应用程序内部异常！异常类型：" + ex.Message;
                //记录日志
                ThrowException.WriteLog(eid, ex, ExceptionType.Fatal);
                result.Code = -10006;
                result.Msg = errMsg;
                return result;
            }
            #endregion

        }


    }
}
