namespace D9.Report
{
    /// <summary>
    /// 报表排序方向（@OrderSeq 参数）：1 升序，其他值为降序
    /// </summary>
    public enum OrderSeq
    {
        Asc = 1
    }
}
