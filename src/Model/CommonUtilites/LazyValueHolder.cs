/*
 * Caches a factory's result. The first read of Value calls the factory, later reads return the
 * stored value, and ReSetValue reruns the factory at once. The implicit conversion reads Value, so
 * using a holder where T is expected triggers creation.
 */
namespace SyviTec.Model.CommonUtilites
{
    using System;

    internal class LazyValueHolder<T>
    {
        private T _value;
        private readonly Func<T> _valueFactory;

        public LazyValueHolder(Func<T> valueFactory)
        {
            _valueFactory = valueFactory;
        }

        public T Value
        {
            get
            {
                if (_value == null)
                {
                    ReSetValue();
                }

                return _value;
            }
        }
        public void ReSetValue()
        {
            _value = _valueFactory();
        }

        public static implicit operator T (LazyValueHolder<T> valueHolder)
        {
            return valueHolder.Value;
        }
    }
}
