/*
 * Builds an IEqualityComparer<T> from a delegate, for APIs such as Distinct or Dictionary that
 * need one; Equals is false whenever no delegate was given.
 */
using System.Collections.Generic;

namespace D9.Common
{
    public delegate bool EqualsComparer<T>(T x, T y);
    public class Compare<T> : IEqualityComparer<T>
    {
        private EqualsComparer<T> _equalsComparer;
        public Compare(EqualsComparer<T> equalsComparer)
        {
            _equalsComparer = equalsComparer;
        }

        public bool Equals(T x, T y)
        {
            return _equalsComparer != null && _equalsComparer(x, y);
        }

        /// <summary>
        /// Hashes the ToString text, so items the delegate calls equal must also print the same or
        /// hash-based lookups never compare them; a null obj throws.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return obj.ToString().GetHashCode();
        }
        
    }
}
