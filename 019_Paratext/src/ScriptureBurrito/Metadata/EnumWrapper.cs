/*
 * Wraps a PtxUtils Enum<T> so metadata classes can hold string-backed enum values as ordinary
 * properties and arrays. The attribute routes type conversion through EnumTypeDescriptionProvider.
 * Equality and hashing defer to the inner value, and implicit conversions go both ways between
 * wrapper and Enum<T>.
 */
using PtxUtils;
using System;
using System.ComponentModel;

#nullable enable

namespace Paratext.ScriptureBurrito.Metadata
{
    [TypeDescriptionProvider(typeof(EnumTypeDescriptionProvider))]
    public sealed class EnumWrapper<T> where T : class, EnumType
    {
        private readonly Enum<T> e;
        public EnumWrapper(string internalValue)
        {
            e = new Enum<T>(internalValue);
        }

        private EnumWrapper(Enum<T> val)
        {
            e = val;
        }

        #region Operator overrides

        public override string ToString() => e.ToString();

        public override int GetHashCode() => e.GetHashCode();

        /// <summary>
        /// This is true for another wrapper whose inner value is equal, and also for a bare
        /// Enum&lt;T&gt; equal to the inner value.
        /// </summary>
        public override bool Equals(object? obj) => obj is EnumWrapper<T> wval && wval.e.Equals(e) || (obj is Enum<T> val && val.Equals(e));

        public static bool operator ==(EnumWrapper<T>? se1, Enum<T> se2) => se1?.e.InternalValue == se2.InternalValue;

        public static bool operator ==(Enum<T> se1, EnumWrapper<T>? se2) => se1.InternalValue == se2?.e.InternalValue;
        
        /// <summary>
        /// The null-conditional access makes two null wrappers compare equal, since both sides
        /// yield null.
        /// </summary>
        public static bool operator ==(EnumWrapper<T>? se1, EnumWrapper<T>? se2) => se1?.e.InternalValue == se2?.e.InternalValue;

        public static bool operator !=(EnumWrapper<T>? se1, Enum<T> se2) => !(se1 == se2);

        public static bool operator !=(Enum<T> se1, EnumWrapper<T>? se2) => !(se1 == se2);

        public static bool operator !=(EnumWrapper<T>? se1, EnumWrapper<T>? se2) => !(se1 == se2);

        public static implicit operator Enum<T>(EnumWrapper<T> wrapper) => wrapper.e;

        /// <summary>
        /// This uses the private constructor, so the existing Enum&lt;T&gt; is wrapped rather than
        /// rebuilt from a string.
        /// </summary>
        public static implicit operator EnumWrapper<T>(Enum<T> e) => new EnumWrapper<T>(e);

        #endregion
    }
}
