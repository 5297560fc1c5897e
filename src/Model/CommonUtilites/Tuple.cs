/*
 * Holds four values fixed at construction and gives them value equality. Two instances are equal
 * when they have exactly the same runtime type and each pair of items is equal under
 * EqualityComparer<T>.Default. GetHashCode combines the same items, and Unpack passes all four to
 * a delegate.
 */
namespace SyviTec.Model.CommonUtilites
{
    using System;
    using System.Collections.Generic;

    public sealed class Tuple<T1, T2, T3, T4>
    {
        private readonly T1 _item1;
        private readonly T2 _item2;
        private readonly T3 _item3;
        private readonly T4 _item4;

        public T1 Item1
        {
            get { return _item1; }
        }
        public T2 Item2
        {
            get { return _item2; }
        }
        public T3 Item3
        {
            get { return _item3; }
        }
        public T4 Item4
        {
            get { return _item4; }
        }

        public Tuple(T1 item1, T2 item2, T3 item3, T4 item4)
        {
            _item1 = item1;
            _item2 = item2;
            _item3 = item3;
            _item4 = item4;
        }

        public override int GetHashCode()
        {
            // Seeded with 17 and multiplied by 23 per item, with null counting as 0. Four null
            // items give 17 * 23^4 = 4,757,297. Larger values wrap silently because the arithmetic
            // is unchecked by default.
            int hash = 17;
            hash = (hash * 23) + ((_item1 == null) ? 0 : _item1.GetHashCode());
            hash = (hash * 23) + ((_item2 == null) ? 0 : _item2.GetHashCode());
            hash = (hash * 23) + ((_item3 == null) ? 0 : _item3.GetHashCode());
            hash = (hash * 23) + ((_item4 == null) ? 0 : _item4.GetHashCode());
            return hash;
        }

        public override bool Equals(object o)
        {
            // Comparing by exact runtime type means an object of any other type, including
            // System.Tuple with the same items, is unequal.
            if (o == null || o.GetType() != typeof(Tuple<T1, T2, T3, T4>))
            {
                return false;
            }

            Tuple<T1, T2, T3, T4> tuple = (Tuple<T1, T2, T3, T4>)o;
            return this == tuple;
        }

        static public bool operator ==(Tuple<T1, T2, T3, T4> a, Tuple<T1, T2, T3, T4> b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Check that all item fields are the same. If any item is not equal return false.
            if ((a._item1 == null) && (b._item1 != null)) return false;
            if ((a._item2 == null) && (b._item2 != null)) return false;
            if ((a._item3 == null) && (b._item3 != null)) return false;
            if ((a._item4 == null) && (b._item4 != null)) return false;

            // EqualityComparer<T>.Default uses IEquatable<T> when the item type provides it, and
            // it treats two null items as equal.
            if (EqualityComparer<T1>.Default.Equals(a._item1, b._item1) && EqualityComparer<T2>.Default.Equals(a._item2, b._item2) && EqualityComparer<T3>.Default.Equals(a._item3, b._item3) && EqualityComparer<T4>.Default.Equals(a._item4, b._item4))
            {
                return true;
            }
            return false;
        }

        static public bool operator !=(Tuple<T1, T2, T3, T4> a, Tuple<T1, T2, T3, T4> b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Calls the delegate once, with the items in declaration order.
        /// </summary>
        public void Unpack(Action<T1, T2, T3, T4> unpackerDelegate)
            => unpackerDelegate(Item1, Item2, Item3, Item4);
    }
}
