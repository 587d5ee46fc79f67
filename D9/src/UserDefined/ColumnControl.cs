/*
 * Base for grid-column controls. On top of the shared DataField and Visible attributes it adds
 * Caption, the BillDefinedControl tag and a Required CSS class. It then marks formula-expansion
 * and template columns read-only and, for some of them, hidden but configurable.
 */
using System;

namespace D9.UserDefined
{
    public class ColumnControl : D9Control
    {
        public ColumnControl(){}

        public override void CreatXElement()
        {
            base.CreatXElement();
        }
        public override void CreatXElementAttribute()
        {
            base.CreatXElementAttribute();
            SetXAttribute("Caption", _userParam.DisplayName);
            SetXAttribute("Tag", "BillDefinedControl");
            if (_userParam.IsRequired)
            {
                SetXAttribute("CssClass", "Required");
            }
            //公式扩展或用户自定义列
            string billTypeStr = "9001,9002,9003,2001,2002,2003,1001,1002,1003,3001,3002,4001,4002,4003";

            //508 是配置模板
            if (_userParam.BillType == 507 || _userParam.BillType == 508 || (_userParam.BillType.ToString().Length == 4&&billTypeStr.IndexOf(_userParam.BillType.ToString()) >= 0))
            {
                // Reached for bill types 507 and 508, or a four-digit bill type found in
                // billTypeStr. A four-digit number cannot span a comma, so the IndexOf test is an
                // exact match on the list: 2002 matches, 2004 does not.
                SetXAttribute("ReadOnly", "true");                
                // For listed four-digit bill types this test is always true; for 507 and 508 it
                // depends on DefinedID being 5072 or 5082. Subclasses that set AllowConfig false
                // when IsShow is false run after this and override the true set here.
                if (_userParam.DefinedID == 5072 || _userParam.DefinedID == 5082 || billTypeStr.IndexOf(_userParam.BillType.ToString()) >= 0)
                {
                    //配置表的表头、明细自定义，单据类型的公式扩展字段的表头隐藏
                    SetXAttribute("Visible", "false");
                    //后台自定义列显示可设置
                    SetXAttribute("AllowConfig", "true");
                }
            }
            
        }

    }
}
