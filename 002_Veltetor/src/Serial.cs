/*
 * Wraps a card serial number with value semantics: equality, hashing, ordering and ToString use
 * only Value, so instances with the same number work as the same dictionary key. Implicit
 * conversions let a serial be used as a plain long. The target object rides along but is never
 * compared.
 */
using System;
using System.Collections.Generic;

namespace Veltetor
{
    /// <summary>
    /// The serial of a card. 0 is the empty serial. An external serial names a card held
    /// outside the player's own list (another player's card); that card rides along in target.
    /// </summary>
    public class Serial : IComparable<Serial>, IEquatable<Serial>
    {
        public static readonly Serial Empty = new Serial(0);

        public readonly long Value;

        /// <summary>
        /// Any non-null value makes IsExternal true.
        /// </summary>
        public object target;

        private Serial(long value)
        {
            Value = value;
        }

        public static Serial Create(long value)
        {
            return new Serial(value);
        }

        public static Dictionary<Serial, T> CreateDictinary<T>()
        {
            return new Dictionary<Serial, T>();
        }

        public bool IsEmpty
        {
            get { return Value == 0; }
        }

        public bool IsExternal
        {
            get { return target != null; }
        }

        public int CompareTo(Serial other)
        {
            // Every serial sorts after null.
            return other == null ? 1 : Value.CompareTo(other.Value);
        }

        public bool Equals(Serial other)
        {
            // target is ignored, so an external serial equals a plain one with the same Value.
            return !ReferenceEquals(other, null) && Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Serial);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public static bool operator ==(Serial lhs, Serial rhs)
        {
            // Two nulls are equal; a null and a serial never are.
            return ReferenceEquals(lhs, null) ? ReferenceEquals(rhs, null) : lhs.Equals(rhs);
        }

        public static bool operator !=(Serial lhs, Serial rhs)
        {
            return !(lhs == rhs);
        }

        public static implicit operator long(Serial serial)
        {
            // Needs a non-null serial, since it reads Value.
            return serial.Value;
        }

        public static implicit operator Serial(long value)
        {
            // Each conversion makes a new instance: 0 gives a serial equal to Empty but not the
            // same object.
            return Create(value);
        }
    }
}
