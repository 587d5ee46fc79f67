/*
 * Builds a NumberColumn element with 17 digits of precision and 8 decimal places. It hides the
 * column from configuration when the field is not shown, sums it when the bill type has three
 * digits, and adds a change handler when the constructor's type is 0.
 */
using System;
using System.Xml.Linq;

namespace D9.UserDefined
{
    public class UserDefinedNumberColumn : ColumnControl
    {
        private int DefinedType;
        public UserDefinedNumberColumn(int Type)
        {
            DefinedType = Type;
        }

        public override void CreatXElement()
        {
            base.CreatXElement();
            _controlXElement = XElement.Parse("<NumberColumn/>");
        }

        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("DecimalPrecision", 17);
            SetXAttribute("DecimalScale", 8);
            if (!_userParam.IsShow)
            {
                SetXAttribute("AllowConfig", "false");
            }
            //公式扩展汇总控件
            if (_userParam.BillType.ToString().Length == 3 )
            {
                // A three-digit bill type such as 507 has length 3 and gets a Sum summary;
                // four-digit types do not.
                SetXAttribute("SummaryKind", "Sum");
            }
            if (DefinedType == 0)
            {
                // The 0 here is the type given to BillDefinedControl's constructor, not the
                // record's DefinedType.
                SetXAttribute("OnChange", "doUserDefinedNumberChange");
            }
        }

    }
}
