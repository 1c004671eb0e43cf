/*
 * Holds a before and an after value and exposes both as ints, so Diff works for any T that
 * Convert.ToInt32 accepts.
 */
using System;

namespace Veltetor
{
    /// <summary>
    /// An old and a new value; Value1/OriginValue is the old one, Value2 the new one.
    /// </summary>
    public abstract class ValuePair
    {
        public static ValuePair Create(int originValue, int newValue)
        {
            return new ValuePair<int>(originValue, newValue);
        }

        public abstract int Value1 { get; }

        public abstract int Value2 { get; }

        public int OriginValue
        {
            get { return Value1; }
        }

        public int Diff
        {
            // Example: 5 then 8 gives 3, while 8 then 5 gives -3.
            get { return Value2 - Value1; }
        }
    }

    public class ValuePair<T> : ValuePair
    {
        /// <summary>
        /// Hides the base OriginValue: read through ValuePair it is the int Value1, through
        /// ValuePair&lt;T&gt; this T field.
        /// </summary>
        public new T OriginValue;
        public T NewValue;

        public ValuePair(T originValue, T newValue)
        {
            OriginValue = originValue;
            NewValue = newValue;
        }

        public override int Value1
        {
            // Convert.ToInt32 rounds a fractional value to the nearest even int, so a T of 2.5
            // reads as 2.
            get { return Convert.ToInt32(OriginValue); }
        }

        public override int Value2
        {
            get { return Convert.ToInt32(NewValue); }
        }
    }
}
