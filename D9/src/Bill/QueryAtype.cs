/*
 * Page that shows the AtypeList passed in its parameters as a grid, with a height scaled to the
 * row count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;

namespace D9.Bill
{
    [NeedLogin()]
    public class QueryAtype : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IList data = (System.Collections.IList)pageParams["AtypeList"];
            this.Context["gridDataSource"] = data;
            // Fewer than four rows give a fixed 110; otherwise the height is 36 per row, so 5 rows
            // give 180.
            if (data.Count < 4)
            {
                this.Context["gridHeight"] = 110;
            }
            else {
                this.Context["gridHeight"] = data.Count*36;
            }

        }
    }
}
