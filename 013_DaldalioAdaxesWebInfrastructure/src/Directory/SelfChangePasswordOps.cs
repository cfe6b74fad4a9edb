/*
 * Changes a user's own password through the adaptee in one call that carries the current
 * credentials, the security-question answers and the new password. Entry, exit and failure are
 * traced to the context logger. Any exception is passed through NormalizeException before it is
 * rethrown.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

[ServiceRegistration(typeof(ISelfChangePasswordOps))]
public class SelfChangePasswordOps : BaseAdmTopAdapter<IAdmChangePasswordOps3>, ISelfChangePasswordOps
{
	/// <summary>
	/// This label is only written into trace messages and need not match this class's name.
	/// </summary>
	private const string ChangeUserPasswordMethodName = "AdmRootDseWrapper.ChangeUserPassword";

	public SelfChangePasswordOps(
		IAdmTop adaptee,
		AdmTopAdapterContext context
	) : base(adaptee, context) { }

	public void ChangeUserPassword(SelfChangePasswordParameters parameters, UsernameParameters usernameParameters)
	{
		ExceptionHelper.ThrowIfNull(parameters, nameof(parameters));
		ExceptionHelper.ThrowIfNull(usernameParameters, nameof(usernameParameters));

		this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, ChangeUserPasswordMethodName);

		try
		{
			// The arguments are positional, so their order must stay: username, default domain,
			// username properties, answer template, user answer, current password, new password.
			Adaptee.ChangeUserPasswordEx2(
				parameters.AuthenticationParameters.Username,
				usernameParameters.DefaultDomain,
				usernameParameters.UsernameProperties,
				parameters.SecurityQuestionParameters.SecurityAnswerTemplate,
				parameters.SecurityQuestionParameters.SecurityUserAnswer,
				parameters.AuthenticationParameters.Password,
				parameters.NewPassword
			);

			this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, ChangeUserPasswordMethodName);
		}
		catch (Exception ex)
		{
			this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, ChangeUserPasswordMethodName, ex);
			// Callers receive the normalized exception, and the raw one is only visible in the
			// trace.
			throw this.Context.AdsiConvert.NormalizeException(ex);
		}
	}
}
