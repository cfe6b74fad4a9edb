/*
 * Describes an external log database by its computer and server type. The computer's site name is
 * looked up lazily on first use and then used for ordering by site.
 */
using System.ComponentModel;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging;

internal abstract class ExternalDatabase
{
	private string computerSiteName;

	public abstract string ComputerName { get; }

	public abstract ADM_LOGDATABASETYPE_ENUM DatabaseType { get; }

	public virtual string ComputerSiteName
	{
		get
		{
			// A failed lookup is swallowed and leaves the field null, so later reads retry and the
			// site stays unknown.
			if (computerSiteName == null)
			{
				try
				{
					computerSiteName = SafeNativeMethods.GetSiteName(ComputerName);
				}
				catch (Win32Exception)
				{
				}
			}
			return computerSiteName;
		}
	}

	public abstract object ToAdmObject();
}
