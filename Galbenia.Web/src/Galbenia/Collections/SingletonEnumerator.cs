/*
 * An IEnumerator that yields exactly one value, tracked by position: -1 before the start, 0 on the
 * value, 1 after the end.
 */
using System;
using System.Collections;

namespace Galbenia.Collections
{
    /// <summary>
    /// 只有一个元素的枚举器。
    /// </summary>
    public sealed class SingletonEnumerator : IEnumerator
    {
        private readonly object value;
        private int position = -1;

        public SingletonEnumerator(object value)
        {
            this.value = value;
        }

        public object Current
        {
            get
            {
                if (position != 0) throw new InvalidOperationException("枚举器不在元素上");
                return value;
            }
        }

        /// <summary>
        /// The first call moves to 0 and returns true. Any later call moves to 1 and returns false
        /// until Reset sets -1 again, so Current throws both before the first MoveNext and after
        /// the second.
        /// </summary>
        public bool MoveNext()
        {
            if (position >= 0)
            {
                position = 1;
                return false;
            }
            position = 0;
            return true;
        }

        public void Reset()
        {
            position = -1;
        }
    }
}
