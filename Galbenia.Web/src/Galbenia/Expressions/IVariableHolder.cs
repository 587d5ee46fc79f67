namespace Galbenia.Expressions
{
    /// <summary>
    /// 表达式求值时提供变量。
    /// </summary>
    public interface IVariableHolder
    {
        /// <summary>
        /// 是否有该变量。
        /// </summary>
        bool Exists(string name);

        /// <summary>
        /// 变量的值。
        /// </summary>
        object GetVariable(string name);
    }
}
