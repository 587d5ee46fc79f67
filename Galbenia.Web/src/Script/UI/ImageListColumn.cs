/*
 * Grid column that picks an image for each cell from a list keyed by the field value, centered in
 * header and body. InitScript adds, after the base column properties, a click handler and the
 * image size. It also adds the items converted from DataSource when one is set, and the value,
 * text and hint field names.
 */
using System.Web;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 根据字段的值渲染相应图像的列
    /// </summary>
    public class ImageListColumn : Column
    {
        /// <summary>
        /// Any object that ListItemCollection.ConvertDataSource accepts; left null, no items are
        /// sent.
        /// </summary>
        private object dataSource;
        private string dataValueField;
        private string dataTextField;
        private string dataHintField;
        private string onClick;
        private int imageWidth;
        private int imageHeight;

        protected override string GetHeaderAlign()
        {
            return "center";
        }

        protected override string GetTextAlign()
        {
            return "center";
        }

        protected override string GetScriptTypeName()
        {
            return "ImageListColumn";
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptEvent("click", onClick);
            // Zero width and height mean unset and match the defaults passed.
            AddScriptProperty("imageWidth", imageWidth, 0);
            AddScriptProperty("imageHeight", imageHeight, 0);
            if (dataSource != null)
            {
                // ConvertDataSource takes the value and text field names by reference and may
                // change them. The names added below are read after this call, so they match the
                // converted items.
                AddScriptProperty("items",
                                  ListItemCollection.ConvertDataSource(dataSource, ref dataValueField, ref dataTextField));
            }
            // When no DataSource is set, these field names go out exactly as configured.
            AddScriptProperty("dataValueField", dataValueField);
            AddScriptProperty("dataTextField", dataTextField);
            AddScriptProperty("dataHintField", dataHintField);
        }

        public string OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public string DataValueField
        {
            get { return dataValueField; }
            set { dataValueField = value; }
        }

        public string DataTextField
        {
            get { return dataTextField; }
            set { dataTextField = value; }
        }

        public string DataHintField
        {
            get { return dataHintField; }
            set { dataHintField = value; }
        }

        public int ImageWidth
        {
            get { return imageWidth; }
            set { imageWidth = value; }
        }

        public int ImageHeight
        {
            get { return imageHeight; }
            set { imageHeight = value; }
        }
    }
}
