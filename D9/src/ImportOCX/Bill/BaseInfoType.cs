/*
 * Each member is a distinct power of two, so values combine bitwise; for example, Btype | Ktype
 * gives 5.
 */
using System;

namespace D9.ImportOCX.Bill
{
    [Flags]
    public enum BaseInfoType
    {
        None = 0,
        Btype = 1,
        logistBtype = 2,
        Ktype = 4,
        InKtype = 8,
        OutKtype = 16,
        PayFinance = 32,
        RecFinance = 64,
        Ptype = 128,
        WhsPt = 256,
        InWhsPt = 512,
        OutWhsPt = 1024
        

    }
}
