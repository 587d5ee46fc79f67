namespace D9.Report
{
    /// <summary>
    /// 报表排序方向（@OrderSeq 参数）：1 升序，2 降序（有的报表把 1 以外的值都当降序）
    /// </summary>
    public enum OrderSeq
    {
        Asc = 1,
        Desc = 2
    }
}
