/*
 * Two keys for checking base info: by full name or by code.
 */
namespace D9.ImportOCX
{
    public enum BaseInfoCheckerKey
    {
        ByFullName = 0,
        ByCode = 1
    }
}
