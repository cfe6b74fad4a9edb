/*
 * Builds COM exceptions carrying the no-such-object HRESULT, with a message that names the missing
 * object either by a resolved name for GUID paths or by the enclosed path text otherwise.
 */
using System;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using ErrorCodes = Daldalio.Adaxes.Interop.Win32Error;

namespace Daldalio.Adaxes.Adsi.Utils;

public class NoSuchObjectExceptionBuilder : ComExceptionBuilder
{
	private readonly AdsPath objectPath;

	public NoSuchObjectExceptionBuilder(AdsPath objectPath)
		:
		base(ComHresult.FromWin32(ErrorCodes.ERROR_DS_NO_SUCH_OBJECT))
	{
		if (objectPath == null)
		{
			throw new ArgumentNullException("objectPath");
		}
		this.objectPath = objectPath;
	}

	public NoSuchObjectExceptionBuilder(string objectDN)
		:
		base(ComHresult.FromWin32(ErrorCodes.ERROR_DS_NO_SUCH_OBJECT))
	{
		ExceptionHelper.ThrowIfNullOrEmpty(objectDN, "objectDN");
		// A bare DN is wrapped in a path with a null server, so both constructors feed the same
		// message logic.
		this.objectPath = new AdsPath((string)null, objectDN);
	}

	protected override string GetErrorMessage()
	{
		string objectName;
		if (this.objectPath.PathType == AdsPathType.Guid)
		{
			// GUID paths go through ObjectNameHelper for a display name instead of printing the
			// raw path.
			objectName = ObjectNameHelper.GetObjectNameForErrorMessage(this.objectPath);
		}
		else
		{
			objectName = FormattedMessageUtils.EncloseObjectName(this.objectPath.ToString(), false);
		}

		return ExceptionHelper.FormatMessage(Adaxes.Resources.AdsiStrings.ErrorObjectNotExistTemplate,
											 objectName);
	}
}
