using Paratext.ScriptureBurrito.Metadata;
using System;
using System.ComponentModel;
using System.Globalization;
using PtxUtils;

namespace Paratext.ScriptureBurrito
{
    /// <summary>
    /// Handles object editing within the Property control in a UI. In our case, we want
    /// EnumWrappers to show up as plain strings for input, not the whole object.
    /// </summary>
    public sealed class EnumTypeConverter<T> : TypeConverter where T : class, EnumType
    {
        /// <summary>
        /// Allow conversion to strings
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only string targets are offered, which makes the property grid show and edit the
            // wrapper as plain text.
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Allow conversion to strings
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
                                         Type destinationType)
        {
            // Non-string targets fall back to the base converter's behaviour.
            if (destinationType != typeof(string))
                return base.ConvertTo(context, culture, value, destinationType);

            // The value must be an EnumWrapper<T> of this T. Any other object makes the cast throw
            // InvalidCastException.
            var wrapper = (EnumWrapper<T>)value;
            return wrapper.ToString();
        }

        /// <summary>
        /// Allow conversion from strings
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Allow conversion from strings
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value passes through as null instead of going to the base converter.
            if (value == null)
                return null;
            if (value.GetType() != typeof(string))
                return base.ConvertFrom(context, culture, value);

            // Typed text becomes a new wrapper as it stands, and this converter does not check it
            // against the enum's values.
            return new EnumWrapper<T>((string)value);
        }
    }
}
