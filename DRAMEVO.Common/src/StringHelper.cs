/*
 * Mixed string and data helpers: MD5 hex hashing, reading a byte-masked connection string from a
 * file and swapping its database name, and copying IHashObject entries into an object's fields or
 * properties by reflection. They also cover typed parsing through a type's own TryParse, text
 * sanitising, date formatting, and conversions between DataTable rows and HashObject lists.
 * ConvertFields and ConvertProperties share one path: GetHashValue finds the matching key, a chain
 * of type checks picks a conversion, and ConvertType falls back to reflection over TryParse.
 * Errors in the copy helpers are swallowed per member, so a value that cannot be converted leaves
 * that member as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using Galbenia.Web.Script;
using System.Data;
using System.Reflection;
using System.Globalization;

namespace D9.Common
{
    /// <summary>
    /// 字符串帮助类
    /// </summary>
    /// <seealso cref="Galbenia.Common.StringUtils"/>
    public static class StringHelper
    {
        /// <summary>
        /// Returns the 32-character lowercase hex MD5 of the UTF-8 bytes. Null, empty or
        /// whitespace-only input returns an empty string instead of a hash.
        /// </summary>
        public static string MD5Encoding(string rawPass)
        {
            if (String.IsNullOrWhiteSpace(rawPass))
            {
                return string.Empty;
            }
            var md5Hasher = System.Security.Cryptography.MD5.Create();
            var data = md5Hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(rawPass));
            var sBuilder = new System.Text.StringBuilder();
            foreach (var t in data)
            {
                sBuilder.Append(t.ToString("x2"));
            }
            return sBuilder.ToString();
        }
        #region 解密字符串
        /// <summary>
        /// 字符串解密 跟数据库连接字符串配套使用
        /// </summary>
        /// <param name="datFileName">需解密的字符串文件名称</param>
        /// <returns>返回解密后的字符串</returns>
        public static string Decrypt(string datFileName)
        {
            // Reads the whole file, keeps the bytes before the first carriage return (byte 13) and
            // flips the high bit of each one; a missing file returns an empty string.
            if (File.Exists(datFileName))
            {
                byte[] input;
                using (Stream sr = new FileStream(Path.GetFullPath(datFileName), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    input = new byte[sr.Length];
                    sr.Read(input, 0, input.Length);
                }
                //   获取文件大小 
                int fileSize = input.Length;
                // Only the first line counts; if the file has no CR, the whole content is used.
                for (int i = 0; i < input.Length; i++)
                {
                    //   获取字符串
                    if (input[i] == 13)
                    {
                        fileSize = i;
                        break;
                    }
                }
                {
                    //   解密
                    for (int j = 0; j < fileSize; j++)
                    {
                        byte data = input[j];
                        //   解密算法   当为ASCII码是数据减128（与加密算法找对应）
                        input[j] = (byte)(data ^ 128);
                    }
                }
                // Encoding.Default is the machine's ANSI code page, so the decoded text depends on
                // the system locale; the OLE DB provider prefix is removed from the result.
                return Encoding.Default.GetString(input, 0, fileSize).Replace("Provider=SQLOLEDB.1;", "");
            }
            else
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Replaces the value after "Initial Catalog=" with dbName. For "Data Source=s;Initial
        /// Catalog=old;User ID=u" and dbName "new", s points just past the "=" and e at the next
        /// ";", giving "Data Source=s;Initial Catalog=new;User ID=u". A null connStr throws.
        /// </summary>
        public static string RepalceConnDB(string connStr, string dbName)
        {
            if (connStr.Length <= 0)
            {
                return connStr;
            }
            string tmp = "Initial Catalog=";
            // IndexOf returns -1 when the key is absent, which makes s equal 15. That is less than
            // the key length, so the string is returned unchanged. The match is case-sensitive.
            int s = connStr.IndexOf(tmp) + tmp.Length;
            if (s < tmp.Length)
            {
                return connStr;
            }
            int e = connStr.IndexOf(";", s);
            // When the catalog is the last entry with no trailing ";", its value runs to the end
            // of the string.
            if (e < 0)
            {
                e = connStr.Length;
            }

            return string.Format("{0}{1}{2}", connStr.Substring(0, s), dbName, connStr.Substring(e, connStr.Length - e));
        }

        /// <summary>
        /// 类型参数转换
        /// </summary>
        /// <typeparam name="T">tohash的类</typeparam>
        /// <param name="data">待hash的数据</param>
        /// <param name="obj">需要corec的实例</param>
        public static void ConvertFields<T>(this IHashObject data, T obj)
        {
            // obj.GetType() runs before the data check, so a null obj throws even when data is
            // null, while a null data leaves obj untouched. GetFields with no flags returns public
            // fields, static ones included.
            Type thistype = obj.GetType();
            if (data == null)
            {
                return;
            }
            var fields = thistype.GetFields();
            foreach (var filedinfo in fields)
            {
                string fieldname = filedinfo.Name.ToLower();
                // A field matches an entry named exactly like it or like its lowercase form; for a
                // field UserName, both the key UserName and the key username match.
                if (data.ContainsKey(fieldname) || data.ContainsKey(filedinfo.Name))
                {
                    try
                    {
                        // GetHashValue prefers the exact name, so when both keys exist the
                        // exact-case entry wins.
                        if (string.IsNullOrEmpty(GetHashValue(data, filedinfo)))
                        {
                            continue;
                        }
                        object inputval = data[GetHashValue(data, filedinfo)];
                        // Null and DBNull entries leave the field at its current value.
                        if (inputval == null || inputval.GetType() == typeof(DBNull))
                        {
                            continue;
                        }

                        //继属性类型
                        Type inputtype = inputval.GetType();
                        Type fieldtype = filedinfo.FieldType;

                        // A value of the same type is copied directly. An int going into a bool
                        // field converts with non-zero as true and 0 as false.
                        if (inputtype == fieldtype || (inputval is int && filedinfo.FieldType.Name.ToLower() == "boolean"))
                        {
                            filedinfo.SetValue(obj, Convert.ChangeType(inputval, fieldtype));
                        }
                        else if (inputtype == typeof(DateTime) && fieldtype == typeof(string))
                        {
                            // A DateTime lands in a string field as "yyyy-MM-dd", formatted with
                            // the current culture, and its time of day is dropped.
                            filedinfo.SetValue(obj, Convert.ToDateTime(inputval).ToString("yyyy-MM-dd"));
                        }
                        else if (fieldtype.IsEnum)
                        {
                            // Enum.ToObject accepts integral values. Anything else throws, and the
                            // catch below leaves the field unchanged.
                            filedinfo.SetValue(obj, Enum.ToObject(fieldtype, inputval));
                        }
                        else
                        {
                            //这里参照MemberReflect类，写了一段跟样，为什么不用重构成公用方法这样的问题？
                            //在MemberReflect方法调用的上下文环境中发现不能识别，比较拉稀的做法，所以重新在这里写了一段，我也感觉很拉稀！！！
                            bool isParse = false;
                            // ConvertType tries the target type's own TryParse. If the type has
                            // none, isParse comes back false and Convert.ChangeType is tried
                            // instead.
                            object changeVal = ConvertType(inputval, filedinfo, obj, out isParse);
                            if (isParse)
                            {
                                filedinfo.SetValue(obj, changeVal);
                            }
                            else
                            {
                                filedinfo.SetValue(obj, Convert.ChangeType(inputval, fieldtype));
                            }
                        }

                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 类型参数转换
        /// </summary>
        /// <typeparam name="T">tohash的类</typeparam>
        /// <param name="data">待hash的数据</param>
        /// <param name="obj">需要corec的实例</param>
        public static void ConvertProperties<T>(IHashObject data, T obj)
        {
            // Same mapping as ConvertFields, but over public properties set through
            // PropertyInfo.SetValue with no index; a property that cannot be set throws, and the
            // catch skips it.
            Type thistype = obj.GetType();
            if (data == null)
            {
                return;
            }
            var fields = thistype.GetProperties();
            foreach (var filedinfo in fields)
            {
                string fieldname = filedinfo.Name.ToLower();
                if (data.ContainsKey(fieldname) || data.ContainsKey(filedinfo.Name))
                {
                    try
                    {
                        string val = GetHashValue(data, filedinfo);
                        if (string.IsNullOrEmpty(val))
                        {
                            continue;
                        }
                        object inputval = data[val];
                        if (inputval == null || inputval.GetType() == typeof(DBNull))
                        {
                            continue;
                        }

                        //继属性类型
                        Type inputtype = inputval.GetType();
                        Type fieldtype = filedinfo.PropertyType;
                        if (inputtype == fieldtype || (inputval is int && filedinfo.PropertyType.Name.ToLower() == "boolean"))
                        {
                            filedinfo.SetValue(obj, Convert.ChangeType(inputval, fieldtype), null);
                        }
                        else if (inputtype == typeof(DateTime) && fieldtype == typeof(string))
                        {
                            filedinfo.SetValue(obj, Convert.ToDateTime(inputval).ToString("yyyy-MM-dd"), null);
                        }
                        else if (fieldtype.IsEnum)
                        {
                            filedinfo.SetValue(obj, Enum.ToObject(fieldtype, inputval), null);
                        }
                        else
                        {
                            //这里参照MemberReflect类，写了一段跟样，为什么不用重构成公用方法这样的问题？
                            //在MemberReflect方法调用的上下文环境中发现不能识别，比较拉稀的做法，所以重新在这里写了一段，我也感觉很拉稀！！！
                            bool isParse = false;
                            object changeVal = ConvertType(inputval, filedinfo, obj, out isParse);
                            if (isParse)
                            {
                                filedinfo.SetValue(obj, changeVal, null);
                            }
                            else
                            {
                                filedinfo.SetValue(obj, Convert.ChangeType(inputval, fieldtype), null);
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

        #region XXXX

        /// <summary>
        /// A string target simply takes val.ToString(). Other targets need a public static
        /// TryParse(string, out X); without one, parseSuccess is false and the caller falls back to
        /// Convert.ChangeType.
        /// </summary>
        private static object ConvertType<T>(object val, FieldInfo fieldinfo, T obj, out bool parseSuccess)
        {
            parseSuccess = true;
            Type p = fieldinfo.FieldType;
            if (val == null)
            {
                return null;
            }
            if (p.IsGenericType)
            {
                // Taking the first generic argument unwraps Nullable<int> to int, so int.TryParse
                // is used and the boxed int result can be assigned to the int? field.
                p = p.GetGenericArguments()[0];
            }
            if (p.Name.ToLower() == "string")
            {
                return val.ToString();
            }

            MethodInfo m = p.GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, Type.DefaultBinder, new Type[]
		{
			typeof(string),
			p.MakeByRefType()
		}, new ParameterModifier[]
		{
			new ParameterModifier(2)
		});
            if (m == null)
            {
                parseSuccess = false;
                return null;
            }
            // The second slot is a placeholder for the out parameter; MethodInfo.Invoke writes the
            // parsed value back into args[1]. ConvertChangeValue turns a bool into "1" or "0", so
            // a bool going into an int field yields 1 or 0.
            object[] args = new object[]
		{
			ConvertChangeValue(val),
			Activator.CreateInstance(p)
		};
            bool ret = (bool)m.Invoke(null, args);
            if (ret)
            {
                return args[1];
            }
            // A failed parse still reports success but returns the member's current value, so the
            // assignment changes nothing: "12.5" going into an int field keeps the old int.
            return fieldinfo.GetValue(obj);
        }

        /// <summary>
        /// Property counterpart of the field overload, following the same rules.
        /// </summary>
        private static object ConvertType<T>(object val, PropertyInfo fieldinfo, T obj, out bool parseSuccess)
        {
            parseSuccess = true;
            Type p = fieldinfo.PropertyType;
            if (val == null)
            {
                return null;
            }
            if (p.IsGenericType)
            {
                p = p.GetGenericArguments()[0];
            }
            if (p.Name.ToLower() == "string")
            {
                return val.ToString();
            }

            MethodInfo m = p.GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, Type.DefaultBinder, new Type[]
		{
			typeof(string),
			p.MakeByRefType()
		}, new ParameterModifier[]
		{
			new ParameterModifier(2)
		});
            if (m == null)
            {
                parseSuccess = false;
                return null;
            }
            object[] args = new object[]
		{
			ConvertChangeValue(val),
			Activator.CreateInstance(p)
		};
            bool ret = (bool)m.Invoke(null, args);
            if (ret)
            {
                return args[1];
            }
            return fieldinfo.GetValue(obj, null);
        }

        /// <summary>
        /// Turns true into "1" and false into "0"; any other value is passed on as its ToString
        /// text.
        /// </summary>
        private static string ConvertChangeValue(object val)
        {
            if (val is bool)
            {
                return val.ToString().ToLower() == "true" ? "1" : "0";
            }
            return val.ToString();
        }

        /// <summary>
        /// Returns the data key for a member: the exact name first, then the lowercase name, and
        /// otherwise an empty string that the callers treat as no match.
        /// </summary>
        private static string GetHashValue(IHashObject data, MemberInfo fieldinfo)
        {
            if (data.ContainsKey(fieldinfo.Name))
            {
                return fieldinfo.Name;
            }
            string lower = fieldinfo.Name.ToLower();
            if (data.ContainsKey(lower))
            {
                return lower;
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// 转换成特定的权限字符串格式
        /// </summary>
        /// <param name="tagID">节点标识</param>
        /// <param name="tabID">区块标识</param>
        /// <param name="rowsID">行标识</param>
        /// <param name="colunsID">列标识</param>
        /// <returns>权限字符串</returns>
        public static int GetLimit(int tagID, int tabID, int rowsID, int colunsID)
        {
            // Builds the number by joining text, not by arithmetic: tagID 1, tabID 2, rowsID 3 and
            // colunsID 4 give "1" + "203" + "4" = "12034". A rowsID of 100 or more spills into the
            // tabID digits.
            string txtLimit = string.Format("{0}{1}{2}",
                tagID,
                tabID * 100 + rowsID,
                colunsID);
            int limit = 0;
            // A result outside the int range, or text that int.TryParse rejects, such as a minus
            // sign from a negative later part, returns 0.
            if (!int.TryParse(txtLimit, out limit))
            {
                return 0;
            }
            else
            {
                return limit;
            }
        }

        /// <summary>
        /// 类型参数转换
        /// </summary>
        /// <typeparam name="T">转换的数据类型</typeparam>
        /// <param name="value">转换的类</param>
        /// <param name="defaultValue">转换的类型</param>
        /// <returns>转换后的类型</returns>
        /// <seealso cref="IHashObject"/>
        public static T ChangeType<T>(object value, T defaultValue)
        {
            // Parses the value's text with T's own TryParse: ChangeType<int>("42", 0) gives 42,
            // and ChangeType<int>("abc", 0) gives 0. Types without such a TryParse, string among
            // them, return defaultValue for any value.
            Type thisType = typeof(T);
            if (value == null)
            {
                return defaultValue;
            }
            // For a string going into bool, only "1" maps to true; "true", "0" and anything else
            // give false.
            if (thisType == typeof(bool) && value.GetType() == typeof(string))
                return (T)Convert.ChangeType((value.ToString() == "1"), typeof(T));
            MethodInfo mi = thisType.GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, Type.DefaultBinder, new Type[] {
                typeof(string),thisType.MakeByRefType ()}, new ParameterModifier[] {
                 new ParameterModifier (2)//论参时加 out
            });
            if (mi == null)
            {
                return defaultValue;
            }
            object[] parameters = new object[]{
             value.ToString(),//原始值
             Activator.CreateInstance(thisType)//强制类型数据
            };
            bool ret = (bool)mi.Invoke(null, parameters);
            if (ret)
            {
                return (T)parameters[1];
            }
            return defaultValue;
        }
        /// <summary>
        /// 过滤特殊字符
        /// </summary>
        /// <param name="str">源字符串</param>
        /// <returns>过滤掉特殊字符后的字符串</returns>
        public static string FilterSpecial(string str)
        {
            // Swaps quote, backslash, angle bracket, percent and comma characters for full-width
            // or typographic look-alikes, so the ASCII forms no longer appear in the result. A
            // null string throws at the first Replace.
            if (str == "")
                return str;
            str = str.Replace("'", "＇");
            str = str.Replace("\"", "“");
            str = str.Replace("\\", "＼");
            str = str.Replace("<", "＜");
            str = str.Replace(">", "＞");
            str = str.Replace("%", "％");
            str = str.Replace("''", "＇＇");
            str = str.Replace("\"\"", "＼＂＼＂");
            str = str.Replace(",", "，");
            str = str.Replace(">=", "＞＝");
            str = str.Replace("=<", "＝＜");
            return str;
        }
        /// <summary>
        /// 日期转string
        /// </summary>
        public static string DateToString(DateTime now)
        {
            // InvariantInfo keeps the Gregorian calendar and Western digits whatever the thread
            // culture is.
            return now.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo).ToString();
        }

        public static string DateToString(IHashObject queryParams,string key,DateTime dValue)
        {
            // Reads the date under key from queryParams, passing dValue to GetValue along with the
            // key, and formats it in the same way.
            return queryParams.GetValue(key, dValue).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo).ToString();
        }
        /// <summary>
        /// DataTable 转 IHashObjectList
        /// </summary>
        public static HashObjectList ConvertIHashObjectList(DataTable table)
        {
            // A null table gives null, but a table with no rows gives an empty list, so callers
            // must handle both cases.
            if (table == null)
            {
                return null;
            }
            HashObjectList objs = new HashObjectList();
            if (table != null && table.Rows != null && table.Rows.Count != 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    HashObject m = ConvertIHashObject(table.Rows[i]);
                    if (m != null)
                    {
                        objs.Add(m);
                    }
                }
            }
            return objs;
        }
        /// <summary>
        /// list 转 dt
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            // The table is named after T, and each public instance property becomes a column; row
            // values are read in the same props order, so each cell lines up with its column.
            var tb = new DataTable(typeof(T).Name);

            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var prop in props)
            {
                // DataTable columns cannot be typed as Nullable<T>, so an int? property becomes an
                // int column.
                Type t = GetCoreType(prop.PropertyType);
                tb.Columns.Add(prop.Name, t);
            }

            // A null items list throws here, while an empty one gives a table with columns and no
            // rows.
            foreach (T item in items)
            {
                var values = new object[props.Length];

                for (var i = 0; i < props.Length; i++)
                {
                    values[i] = props[i].GetValue(item, null);
                }

                tb.Rows.Add(values);
            }

            return tb;
        }

        public static bool IsNullable(Type t)
        {
            // True for reference types and for Nullable<T>; false for plain value types such as
            // int.
            return (!t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)));
        }

        /// <summary>
        /// Unwraps Nullable&lt;T&gt; to T and returns every other type, including null, as given.
        /// </summary>
        public static Type GetCoreType(Type t)
        {
            if (t != null && IsNullable(t))
            {
                if (!t.IsValueType)
                {
                    return t;
                }
                else
                {
                    return Nullable.GetUnderlyingType(t);
                }
            }
            else
            {
                return t;
            }
        }

        public static HashObject ConvertIHashObject(DataRow row)
        {
            if (row == null)
            {
                return null;
            }
            HashObject m = new HashObject();
            var i = 0;
            // ItemArray follows column order, so index i pairs each value with its column name;
            // DBNull cells are stored as DBNull, not as null.
            foreach (var value in row.ItemArray)
            {
                string key = row.Table.Columns[i].ColumnName;
                m.Add(key, value);
                i++;
            }
            return m;
        }
    }
}
