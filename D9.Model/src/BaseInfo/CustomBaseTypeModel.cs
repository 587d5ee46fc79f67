/*
 * Carries a CustTypeID with its TypeCode and TypeName; the strings start empty and the id starts
 * at zero.
 */
using System;

namespace D9.Model.BaseInfo
{
    public class CustomBaseTypeModel : Interface.Model.IModel 
    {
        public int CustTypeID;
        public string TypeCode = string.Empty;
        public string TypeName = string.Empty;
    }
}
