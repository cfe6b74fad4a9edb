/*
 * Gives serialization code one way to read, write and get the type of a reflected member, whether
 * it is a field or a property. GetMemberAccessor chooses the private subclass from the
 * MemberInfo's kind. Each subclass casts the stored MemberInfo back to FieldInfo or PropertyInfo.
 */
namespace Daldalio.Adaxes.Directory.Serialization
{
    using System;
    using System.Reflection;

    internal abstract class MemberAccessor
    {
        private readonly MemberInfo memberInfo;

        protected MemberAccessor(MemberInfo memberInfo)
        {
            this.memberInfo = memberInfo;
        }

        public string Name
        {
            get { return this.memberInfo.Name; }
        }

        protected MemberInfo MemberInfo
        {
            get { return this.memberInfo; }
        }

        public abstract Type Type { get; }


        public static MemberAccessor GetMemberAccessor(MemberInfo memberInfo)
        {
            // Every member that is not a field is cast to PropertyInfo, so passing a method or
            // event throws InvalidCastException.
            if (memberInfo.MemberType == MemberTypes.Field)
            {
                return new FieldAccessor((FieldInfo) memberInfo);
            }

            return new PropertyAccessor((PropertyInfo) memberInfo);
        }


        public abstract object GetValue(object targetObject);

        public abstract void SetValue(object targetObject, object value);


        private class FieldAccessor : MemberAccessor
        {
            public FieldAccessor(FieldInfo fieldInfo)
                : base(fieldInfo)
            {
            }

            public override Type Type
            {
                get { return ((FieldInfo) this.MemberInfo).FieldType; }
            }

            public override object GetValue(object targetObject)
            {
                return ((FieldInfo) this.MemberInfo).GetValue(targetObject);
            }

            public override void SetValue(object targetObject, object value)
            {
                ((FieldInfo) this.MemberInfo).SetValue(targetObject, value);
            }
        }

        private class PropertyAccessor : MemberAccessor
        {
            public PropertyAccessor(PropertyInfo propertyInfo)
                : base(propertyInfo)
            {
            }

            public override Type Type
            {
                get { return ((PropertyInfo) this.MemberInfo).PropertyType; }
            }

            public override object GetValue(object targetObject)
            {
                PropertyInfo info = (PropertyInfo) this.MemberInfo;
                // A property without a getter reads as null instead of throwing.
                if (!info.CanRead)
                {
                    return null;
                }

                // No index arguments are passed, which fits only non-indexed properties.
                return info.GetValue(targetObject, null);
            }

            public override void SetValue(object targetObject, object value)
            {
                PropertyInfo info = (PropertyInfo) this.MemberInfo;
                // Writing to a property without a setter is skipped silently, and the target keeps
                // its old value.
                if (!info.CanWrite)
                {
                    return;
                }

                info.SetValue(targetObject, value, null);
            }
        }
    }
}
