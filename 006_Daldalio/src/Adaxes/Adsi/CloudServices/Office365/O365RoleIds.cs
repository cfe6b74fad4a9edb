/*
 * Holds three fixed role identifiers as static read-only Guid values, created once when the class
 * is initialized.
 */
using System;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal static class O365RoleIds
	{
		public static readonly Guid CompanyAdministrator = new Guid("62e90394-69f5-4237-9190-012177145e10");
		public static readonly Guid UserAccountAdministrator = new Guid("fe930be7-5e62-47db-91af-98c3a49a38b1");
		public static readonly Guid ExchangeServiceAdministrator = new Guid("29232cdf-9323-42fd-ade2-1d097af3e4de");
	}
}
