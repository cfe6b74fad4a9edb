/*
 * Group variant of the copy data carrier: it passes the property collection to
 * CopyDirectoryObjectDto and also holds membership type information, which, unlike Properties,
 * cannot be replaced after construction.
 */
using DirectoryPropertyCollection = Daldalio.Adaxes.Models.Directory.DirectoryPropertyCollection;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class CopyDirectoryGroupDto: CopyDirectoryObjectDto
    {
        private readonly MembershipTypeInfoDto membershipTypeInfo;

        public CopyDirectoryGroupDto(DirectoryPropertyCollection properties, MembershipTypeInfoDto membershipTypeInfo)
            : base(properties)
        {
            this.membershipTypeInfo = membershipTypeInfo;
        }

        public MembershipTypeInfoDto MembershipTypeInfo { get { return this.membershipTypeInfo; } }
    }
}
