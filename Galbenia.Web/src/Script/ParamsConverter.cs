/*
 * Converts client query params to the type a data source expects and validates the result. The
 * conversion goes through the Ajax ObjectConverter with the given serializer. Validation is
 * skipped for the plain dictionary type, and a failed check throws an Exception that names the
 * parameter and lists the results.
 */
using System;
using System.Collections.Generic;
using System.Web.SessionState;
using Galbenia.Web.Ajax;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Script
{
    internal class ParamsConverter : IObjectConverter
    {
        JavaScriptSerializer serializer;
        string parameterName;

        internal ParamsConverter(JavaScriptSerializer serializer, string parameterName)
        {
            this.serializer = serializer;
            this.parameterName = parameterName;
        }

        public object ConvertObjectToType(object o, Type type)
        {
            object val = Ajax.Serialization.ObjectConverter.ConvertObjectToType(o, type, serializer, "");
            if (type != typeof(IDictionary<string, object>))
            {
                ValidationResults vr = new ValidationResults();
                ValidationManager.Validate(type, val, this.parameterName, vr);
                if (!vr.IsValid)
                {
                    throw new Exception(string.Format("查询参数“{0}”验证失败：\n{1}", parameterName, vr.ToString()));
                }
            }
            return val;
        }
    }
}
