/*
 * Shared helpers for chart data sources: loading page query parameters into a data source, and
 * picking and parsing item colours. InitDataSource deserialises the page parameter string into a
 * dictionary. It installs the converter that SetQueryParams may need, then hands the dictionary to
 * the data source. MakeColor and MakeColor2 draw from one of two fixed six-colour palettes for
 * indexes below six, and from one shared random generator beyond that. Both produce "#RRGGBB"
 * strings, which ToColor turns back into Color values.
 */
using System;

using System.Collections.Generic;

using Galbenia.Web.Common;

using Galbenia.Web.Ajax;

using System.Web;
using System.Drawing;
namespace Galbenia.Web.Script
{
    /// <summary>
    /// 图表控件公共方法类
    /// </summary>
    internal static class ChartCommon
    {
        /// <summary>
        /// 初始化上下文的数据源对象
        /// </summary>
        /// <param name="dataSource">数据源对象</param>
        /// <param name="request">HttpRequest 对象</param>
        public static void InitDataSource(ChartDataSourceBase dataSource, HttpRequest request)
        {
            String queryParamsStr = InternalUtils.GetPageParams(request);
            // When the request carries no page parameters, the data source is left untouched.
            if (!String.IsNullOrEmpty(queryParamsStr))
            {
                // The converter is installed before SetQueryParams because typed data sources
                // convert the dictionary through it during that call. The deserialised value must
                // be a JSON object, since anything else fails the cast to IDictionary.
                JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();
                dataSource.SetObjectConverter(new ParamsConverter(serializer, "queryParams"));
                dataSource.SetQueryParams((IDictionary<String, Object>)serializer.DeserializeObject(queryParamsStr));
            }
        }

        private static String[] WebColors = new String[6] {
            "#EB262C",
            "#8EDB47",
            "#3B9BD7",
            "#F9BA29",
            "#6F56BC",
            "#FF6600"};

        private static String[] WebColors2 = new String[6] {
            "#5EA5D1",
            "#EDBC51",
            "#8170BA",			 
            "#F27C33",
            "#9BD466",
            "#E04F53"};

        /// <summary>
        /// Created on the first request for an index past the palette, then shared by both
        /// palettes.
        /// </summary>
        private static System.Random rand = null;

        internal static String MakeColor(int index)
        {
            return MakeColor(index, WebColors);
        }

        internal static String MakeColor2(int index)
        {
            return MakeColor(index, WebColors2);
        }

        private static String MakeColor(int index, String[] webColors)
        {
            Int32 len = webColors.Length;
            //当要求的颜色小于6个时，返回固定的6种颜色中的一种
            if (index < len)
            {
                // For example, index 2 gives "#3B9BD7" from WebColors and "#8170BA" from
                // WebColors2.
                Int32 colorIndex = index % len;
                return webColors[colorIndex];
            }
            else
            {
                //多于6个时，随机生成颜色
                if (rand == null)
                {
                    rand = new Random();
                }
                // Each channel falls in 0–255 and is written as two upper-case hex digits, so 10,
                // 255, 0 gives "#0AFF00". The result changes on every call, so the same index past
                // the palette does not keep its colour.
                int r = rand.Next() % 256;
                int g = rand.Next() % 256;
                int b = rand.Next() % 256;
                return "#" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
            }
        }

        /// <summary>
        /// 将十六进制的颜色值转换为具体颜色类型
        /// </summary>
        /// <param name="str">颜色值，如#123456</param>
        /// <returns>Color类型的具体颜色值</returns>
        internal static Color ToColor(String str)
        {
            // A leading # must be followed by at least six hex digits, read in pairs as red, green
            // and blue: "#EB262C" gives 235, 38, 44. Fewer digits make Substring throw. Any string
            // without # is looked up as a known colour name.
            if (str.StartsWith("#"))
            {
                str = str.Substring(1);
                Int32 r = ParseRgb(str.Substring(0, 2));
                Int32 g = ParseRgb(str.Substring(2, 2));
                Int32 b = ParseRgb(str.Substring(4, 2));

                return Color.FromArgb(r, g, b);
            }
            else
            {
                return Color.FromName(str);
            }
        }

        private static Int32 ParseRgb(String str)
        {
            return Int32.Parse(str, System.Globalization.NumberStyles.AllowHexSpecifier);
        }
    }
}
