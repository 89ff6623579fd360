using Paratext.ScriptureBurrito.Metadata;
using System;
using System.ComponentModel;
using PtxUtils;

namespace Paratext.ScriptureBurrito
{
    /// <summary>
    /// Here we tell the UI that EnumWrappers should be shown
    /// differently than normal.
    /// </summary>
    public sealed class EnumTypeDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Returns a TypeDescriptor that presents our generic EnumWrappers.
        /// </summary>
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // A new descriptor is created on every call, and each one keeps only the type it was
            // created for.
            return new EnumTypeDescriptor(objectType);
        }

        // A fancier TypeDescriptor tells the UI how to present each item.
        private sealed class EnumTypeDescriptor : CustomTypeDescriptor
        {
            private readonly Type objectType;

            public EnumTypeDescriptor(Type objectType)
            {
                // objectType must be a constructed generic type. GetConverter reads its first type
                // argument, and a non-generic type has none to read.
                this.objectType = objectType;
            }

            /// <summary>
            /// For our specialized type, we have to tell it a new TypeConverter to
            /// let it know how to deal with it.
            /// </summary>
            public override TypeConverter GetConverter()
            {
                //We could get a generic type, like List<EnumWrapper<AudienceType>>,
                //so we need to drill down to get enumType
                Type enumType = objectType.GenericTypeArguments[0];

                //Containing generic type, ex: EnumTypeConverter<AudienceType>
                Type genericType = typeof(EnumTypeConverter<>).MakeGenericType(enumType);

                // MakeGenericType throws ArgumentException when the type argument doesn't meet
                // EnumTypeConverter's class and EnumType constraints.
                var converter = (TypeConverter)Activator.CreateInstance(genericType);

                return converter;
            }
        }
    }
}
