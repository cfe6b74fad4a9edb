/*
 * Describes a signed-in account to the client by SID, username and domain, with flags for
 * managed-domain origin and service-administrator status, plus optional directory user details.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Dto
{
    public class AccountInfoDto
    {
        public Sid ObjectSid { get; set; } = null!;

        public string Username { get; set; } = null!;

        public string DomainName { get; set; } = null!;

        public bool FromManagedDomain { get; set; }

        public bool ServiceAdministrator { get; set; }

        public DirectoryUserDto? User { get; set; }
    }
}
