/*
 * Renders a table cell that accepts any control as a child. After the class attribute it writes
 * horizontal and vertical alignment. These default to left and middle. A `colspan` attribute is
 * added only when the span is positive.
 */
namespace Galbenia.Web.Script.Content {
    [ChildType(TypeName = "Control")]
    public class Td : SimpleHtmlTag {
        private HAlign hAlign = HAlign.Left;
        private VAlign vAlign = VAlign.Middle;
        private int colSpan;

        protected override void DoBeginRender(HtmlTextWriter writer) {
            Tr tr = this.GetParent<Tr>();
            writer.WriteBeginTd();
        }

        protected override void DoRenderAttributes(HtmlTextWriter writer) {
            base.DoRenderAttributes(writer);
            writer.WriteAlignAttribute(this.hAlign);
            writer.WriteVAlignAttribute(this.vAlign);
            // The default span of 0 leaves out `colspan`, so the cell spans one column; for
            // example, 2 writes colspan 2.
            if (colSpan > 0)
                writer.WriteAttribute("colspan", colSpan);
        }

        public HAlign HAlign {
            get { return this.hAlign; }
            set { this.hAlign = value; }
        }

        public VAlign VAlign {
            get { return this.vAlign; }
            set { this.vAlign = value; }
        }

        public int ColSpan {
            get { return this.colSpan; }
            set { this.colSpan = value; }
        }
    }
}
