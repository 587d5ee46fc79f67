/*
 * Lets ReportField tags register themselves with the enclosing Report. A field tag finds its
 * nearest MasterFields or DetailFields ancestor and calls Add. Add locates the enclosing Report
 * and appends the field to that report's master or detail list. The collection tags check for the
 * Report before processing their body, so a misplaced collection fails before any field inside it
 * runs.
 */
namespace Galbenia.Web.Script.Actions
{
    public abstract class ReportFieldCollectionTag : Tag
    {
        public abstract void Add(ReportField field);

        private Report GetReportAction()
        {
            // Casting a null result stays null, so the check below catches a missing Report
            // ancestor.
            Report reportAction = (Report) FindAncestorWithType(typeof(Report));
            if (reportAction == null)
            {
                throw new ScriptTagException("该标签必须在 ReportAction 标签中");
            }
            return reportAction;
        }

        /// <summary>
        /// Not cached: every access searches the tag tree again.
        /// </summary>
        protected Report ReportAction
        {
            get { return GetReportAction(); }
        }

        public override void DoTag(HtmlTextWriter writer)
        {
            // Called only for its check; the returned Report is discarded.
            GetReportAction();
            InvokeBody(writer);
        }
    }

    /// <summary>Report 的主数据区
    /// </summary>
    [ChildType(typeof(ReportField))]
    public class MasterFields : ReportFieldCollectionTag
    {
        public override void Add(ReportField field)
        {
            this.ReportAction.MasterFields.Add(field);
        }
    }

    /// <summary>Report 的从数据区（当 Report 的 ReportMode 为 Tee 时有效）
    /// </summary>
    [ChildType(typeof(ReportField))]
    public class DetailFields : ReportFieldCollectionTag
    {
        public override void Add(ReportField field)
        {
            this.ReportAction.DetailFields.Add(field);
        }
    }

    /// <summary>Report 数据区中的指定项
    /// </summary>
    public class ReportField : Tag
    {
        private string name;
        private int size;
        private string dataField;
        private object value;
        /// <summary>
        /// Fields are visible by default; Report turns this into hidden false for the script.
        /// </summary>
        private bool visible = true;
        private string after;
        private bool isFooter;
        /// <summary>
        /// Starts as an empty string rather than null, so columnType is "" when no type is given.
        /// </summary>
        private string type = "";

        public override void DoTag(HtmlTextWriter writer)
        {
            // name is the only required attribute. A field without one throws before any list is
            // touched.
            if (name == null)
            {
                throw new MissingAttributeException("name");
            }
            ReportFieldCollectionTag tag = (ReportFieldCollectionTag)FindAncestorWithType(typeof(ReportFieldCollectionTag));
            if (tag == null)
            {
                throw new ScriptTagException("Field 必须在 MasterFields 或 DetailFields 标签中");
            }
            // Adds this tag instance itself, so the report's list holds the ReportField objects
            // created from the markup.
            tag.Add(this);
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        public string DataField
        {
            get { return dataField; }
            set { dataField = value; }
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public string After
        {
            get { return after; }
            set { after = value; }
        }

        public bool IsFooter
        {
            get { return isFooter; }
            set { isFooter = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
