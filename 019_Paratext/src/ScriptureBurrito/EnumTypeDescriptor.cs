/*
 * Supplies a TypeConverter for a generic type by closing EnumTypeConverter over the type's first
 * generic argument and creating it by reflection; objectType must be a constructed generic type.
 */
using System;
using System.ComponentModel;

namespace Paratext.ScriptureBurrito
{
    public class EnumTypeDescriptor : CustomTypeDescriptor
    {
        private Type objectType;

        public EnumTypeDescriptor(Type objectType)
        {
            this.objectType = objectType;
        }

        public override TypeConverter GetConverter()
        {
            var enumType = this.objectType.GenericTypeArguments[0];
            var converterType = typeof(EnumTypeConverter<>).MakeGenericType(new Type[] { enumType });
            return (TypeConverter)Activator.CreateInstance(converterType);
        }
    }
}
