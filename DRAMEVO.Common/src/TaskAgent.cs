namespace DRAMEVO.Commmon
{
    /// <summary>
    /// 任务代理：ExecuteHandler 执行任务时收到的对象
    /// </summary>
    public class TaskAgent
    {
    }
}
