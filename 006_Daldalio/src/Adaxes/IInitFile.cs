namespace Daldalio.Adaxes
{
	using System.Globalization;
	using Daldalio.Adaxes.Adsi;

	/// <summary>
	/// The values the installer leaves for the service's first start: who administers the service,
	/// which installation the service instance belongs to, the directory server to replicate the
	/// backend from when the service joins an existing configuration set, the address of the web
	/// interface and the language chosen at set-up. A value the installer did not write is null.
	/// </summary>
	public interface IInitFile
	{
		Sid ServiceAdminSid { get; }

		string ServiceInstallationId { get; }

		string BackendReplicationSource { get; }

		string WebInterfaceUrl { get; }

		CultureInfo Culture { get; }
	}
}
