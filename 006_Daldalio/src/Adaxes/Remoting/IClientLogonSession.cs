/*
 * A logged-on client's identity and auth options, from which an access token, client context and
 * object binding are obtained.
 */
using System;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Remoting;

internal interface IClientLogonSession
{
	Sid ClientSid { get; }
	string ClientUsername { get; }
	ADS_AUTHENTICATION_ENUM AuthOptions { get; }

	IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad);

	AccessToken GetAccessToken();

	ClientContext GetClientContext(ClientContextParams parameters);

	/// <summary>
	/// Returns a bool and sets the time zone only when none is stored yet.
	/// </summary>
	bool SetClientTimeZoneIfEmpty(TimeZoneInfo timeZone);
}
