/*
 * Pairs a serializable field or property with the DirectorySerializableMemberAttribute found on
 * it. The matching MemberAccessor is built once in the constructor, so later reads and writes
 * reuse it instead of inspecting the MemberInfo again.
 */
namespace Daldalio.Adaxes.Directory.Serialization
{
    using System.Reflection;

    internal class SerializableMemberInfo
    {
        private readonly MemberAccessor accessor;
        private readonly DirectorySerializableMemberAttribute memberAttribute;

        public SerializableMemberInfo(MemberInfo memberInfo, DirectorySerializableMemberAttribute memberAttribute)
        {
            this.accessor = MemberAccessor.GetMemberAccessor(memberInfo);
            this.memberAttribute = memberAttribute;
        }


        public MemberAccessor Accessor
        {
            get { return this.accessor; }
        }

        public DirectorySerializableMemberAttribute MemberAttribute
        {
            get { return this.memberAttribute; }
        }
    }
}
