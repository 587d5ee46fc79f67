/*
 * Writes the 1-based position of the current row in its row container, as invariant-culture text.
 */
using System;
using System.Globalization;

namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 当前行的序号（从 1 开始）。
    /// </summary>
    public class DataIndex : CustomText {
        protected override void DoRender(HtmlTextWriter writer) {
            IRowContainer rowContainer = ContentTag.GetRowContainer(this);
            int index = Convert.ToInt32(rowContainer.CurRowIndex, CultureInfo.InvariantCulture);
            // CurRowIndex counts from 0, so row 0 is shown as 1.
            RenderText(writer, (index + 1).ToString(CultureInfo.InvariantCulture));
        }
    }
}
