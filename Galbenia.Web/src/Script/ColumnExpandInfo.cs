/*
 * Holds a named set of three string lists, for captions, data fields and report fields, which
 * callers fill in place through the read-only list properties. ColumnExpandInfoList creates, names
 * and appends an entry in one call and returns it for filling.
 */
using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 列展开信息
    /// </summary>
    public sealed class ColumnExpandInfo
    {
        private string name;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 标题列表
        /// </summary>
        public IList<string> Captions
        {
            get { return captions; }
        }

        /// <summary>
        /// 展开属性列表
        /// </summary>
        public IList<string> DataFields
        {
            get { return dataFields; }
        }

        /// <summary>
        /// 报表字段列表
        /// </summary>
        public IList<string> ReportFields
        {
            get { return reportFields; }
        }

        /// <summary>
        /// Each list is created with the object and never replaced, so references handed out by the
        /// properties stay valid.
        /// </summary>
        private IList<string> captions = new List<string>();
        private IList<string> dataFields = new List<string>();
        private IList<string> reportFields = new List<string>();
    }

    /// <summary>
    /// 列展开信息列表
    /// </summary>
    public sealed class ColumnExpandInfoList : List<ColumnExpandInfo>
    {
        /// <summary>
        /// 添加一个列展开信息
        /// </summary>
        /// <param name="name">列展开信息名称</param>
        /// <returns>ColumnExpandInfo</returns>
        public ColumnExpandInfo Add(string name)
        {
            ColumnExpandInfo info = new ColumnExpandInfo();
            info.Name = name;
            // With an argument of type ColumnExpandInfo this binds to the inherited List.Add, not
            // back to Add(string), so there is no recursion.
            this.Add(info);
            return info;
        }
    }
}
