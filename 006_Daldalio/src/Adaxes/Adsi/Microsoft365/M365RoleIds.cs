/*
 * Fixed role identifiers referred to by name. They are static readonly rather than const because
 * C# does not allow Guid constants.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal static class M365RoleIds
    {
        public static readonly Guid CompanyAdministrator = new Guid("62e90394-69f5-4237-9190-012177145e10");
        public static readonly Guid UserAccountAdministrator = new Guid("fe930be7-5e62-47db-91af-98c3a49a38b1");
        public static readonly Guid ExchangeServiceAdministrator = new Guid("29232cdf-9323-42fd-ade2-1d097af3e4de");
    }
}
