/*
 * An IEnumerator over no items: MoveNext always returns false, Current always throws
 * InvalidOperationException, and Reset has nothing to undo.
 */
using System;
using System.Collections;

namespace Galbenia.Collections
{
    /// <summary>
    /// 没有任何元素的枚举器。
    /// </summary>
    public sealed class EmptyEnumerator : IEnumerator
    {
        public object Current
        {
            get { throw new InvalidOperationException("枚举器没有元素"); }
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }
    }
}
