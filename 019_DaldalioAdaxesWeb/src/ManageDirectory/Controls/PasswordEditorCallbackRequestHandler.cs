/*
 * Answers password editor callbacks by dispatching to three executors. One returns password policy
 * text for an object, one generates a password, and one renders a password as an HTML table
 * pairing each character with its spelled-out word. Each executor gets password operations from
 * the nearest service's root DSE, where a missing interface or a failed ping becomes the
 * not-supported exception. That exception is returned as an error result. When the target path
 * names no existing object, the new-user variants of the service calls receive the path instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Adsi;
using Interop = Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	public class PasswordEditorCallbackRequestHandler : CallbackRequestHandler
	{
		/// <summary>
		/// These are the strings callers use to address this handler, its operations and their
		/// arguments.
		/// </summary>
		public const string Key = "PasswordEditorHandler";

		public const string GetPasswordPoliciesOperationName = "GetPasswordPolicies";
		public const string GeneratePasswordOperationName = "GeneratePassword";
		public const string SpellOutPasswordOperationName = "SpellOutPassword";

		public const string ObjectPathArgumentName = "ObjectPath";
		public const string PasswordArgumentName = "Password";


		/// <summary>
		/// Each executor comes from a virtual factory method, which a subclass can override to
		/// replace that executor.
		/// </summary>
		protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
		{
			return new CallbackRequestOperationExecutor[]
			{
				CreateGetPasswordPoliciesExecutor(),
				CreateGeneratePasswordExecutor(),
				CreateSpellOutPasswordExecuter(),
			};
		}


		protected virtual CallbackRequestOperationExecutor CreateGetPasswordPoliciesExecutor()
		{
			return new GetPasswordPoliciesOperationExecutor();
		}

		protected virtual CallbackRequestOperationExecutor CreateGeneratePasswordExecutor()
		{
			return new GeneratePasswordOperationExecutor();
		}

		protected virtual CallbackRequestOperationExecutor CreateSpellOutPasswordExecuter()
		{
			return new SpellOutPasswordOperationExecutor();
		}


		protected abstract class PasswordEditorOperationExecutorBase : CallbackRequestOperationExecutor
		{
			protected static IAdmPasswordOps GetPasswordOps(IHttpContext context)
			{
				if (context == null)
					throw new ArgumentNullException("context");

				// The root DSE of the nearest service is bound without authentication and must
				// expose the password operations interface.
				IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
				AdsPath rootDsePath = Utils.BackendExtender.GetRootDsePath(service.Backend);
				IAdmTop rootDse = AdmObjectFactory.GetObject<IAdmTop>(rootDsePath, null, ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION, service);
				IAdmPasswordOps passwordOps = rootDse as IAdmPasswordOps;
				if (passwordOps == null)
					throw FeatureNotSupportedException.Create(context);

				try
				{
					// Any ping failure becomes the not-supported exception, and the original error
					// is discarded.
					passwordOps.PingIAdmPasswordOps();
				}
				catch (Exception)
				{
					throw FeatureNotSupportedException.Create(context);
				}

				return passwordOps;
			}

			protected static IAdmTop GetTargetObject(string targetObjectPath, IHttpContext context)
			{
				Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(targetObjectPath, "targetObjectPath");
				if (context == null)
					throw new ArgumentNullException("context");

				try
				{
					return AdmObjectFactory.GetObject<IAdmTop>(targetObjectPath, context);
				}
				catch (COMException e)
				{
					// Only a COMException whose code equals Win32 error 8240 converted to an
					// HRESULT returns null; other COM errors propagate. Callers treat null as a
					// signal to use the new-user service calls.
					if (e.ErrorCode != Interop.ComHresult.FromWin32(8240))
						throw;
					return null;
				}
			}
		}

		protected class GetPasswordPoliciesOperationExecutor : PasswordEditorOperationExecutorBase
		{
			public override string OperationName
			{
				get { return GetPasswordPoliciesOperationName; }
			}


			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
					throw new ArgumentNullException("arguments");
				if (context == null)
					throw new ArgumentNullException("context");

				string title, htmlText;
				try
				{
					htmlText = GetPasswordPolicy(arguments, context);
					// An empty policy text is replaced by a no-restrictions title and message, so
					// a successful result always carries both the Title and Text keys.
					if (string.IsNullOrEmpty(htmlText))
					{
						title = Strings.NoRestrictionsApplied;
						htmlText = Strings.NoPwdPolicyApplied;
					}
					else
					{
						title = Strings.PasswordPolicyRestrictions;
					}
				}
				catch (NotSupportedException e)
				{
					// Only NotSupportedException is converted to an error result; other exceptions
					// propagate.
					return CreateErrorResult(Strings.FeatureNotSupported, e.Message);
				}
				return new Dictionary<string, string>(2)
				{
					{"Title", title},
					{"Text", htmlText}
				};
			}

			protected virtual IAdmPasswordPolicyInfo GetPolicyInfo(IDictionary<string, object> arguments, IHttpContext context)
			{
				string targetObjectPath = GetArgument<string>(arguments, ObjectPathArgumentName, true);

				IAdmPasswordOps passwordOps = GetPasswordOps(context);
				IAdmTop targetObject = GetTargetObject(targetObjectPath, context);

				// If no object exists at the path, policy is computed for a new user at that path.
				if (targetObject == null)
				{
					return passwordOps.GetPasswordPolicyInfoForNewUser(targetObjectPath, null);
				}
				else
				{
					return passwordOps.GetPasswordPolicyInfoForUser((IADs)targetObject);
				}
			}

			private string GetPasswordPolicy(IDictionary<string, object> arguments, IHttpContext context)
			{
				IAdmPasswordPolicyInfo pwdPolicyInfo = GetPolicyInfo(arguments, context);
				
				bool isManual;
				// The isManual output is ignored; only the requirements text is returned.
				return pwdPolicyInfo.GetPolicyRequirements(out isManual);
			}
		}

		protected class GeneratePasswordOperationExecutor : PasswordEditorOperationExecutorBase
		{
			public override string OperationName
			{
				get { return GeneratePasswordOperationName; }
			}


			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
					throw new ArgumentNullException("arguments");
				if (context == null)
					throw new ArgumentNullException("context");

				// The path may be null here. In that case no lookup happens and
				// GeneratePasswordForNewUser receives null.
				string targetObjectPath = GetArgument<string>(arguments, ObjectPathArgumentName, false);

				try
				{
					IAdmPasswordOps passwordOps = GetPasswordOps(context);
					IAdmTop targetObject = null;
					if (targetObjectPath != null)
					{
						targetObject = GetTargetObject(targetObjectPath, context);
					}

					if (targetObject == null)
					{
						return passwordOps.GeneratePasswordForNewUser(targetObjectPath);
					}
					else
					{
						return passwordOps.GeneratePassword((IADs)targetObject);
					}
				}
				catch (NotSupportedException e)
				{
					return CreateErrorResult(Strings.FeatureNotSupported, e.Message);
				}
			}
		}

		protected class SpellOutPasswordOperationExecutor : PasswordEditorOperationExecutorBase
		{
			/// <summary>
			/// Created on first use and kept for the life of this executor instance, so later calls
			/// skip GetPasswordOps.
			/// </summary>
			private Interop.IAdmSpellOutMap cachedSpellOutMap;


			public override string OperationName
			{
				get { return SpellOutPasswordOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
					throw new ArgumentNullException("arguments");
				if (context == null)
					throw new ArgumentNullException("context");

				try
				{
					string password = GetArgument<string>(arguments, PasswordArgumentName, true);

					// A missing or empty password yields a span with the empty-password message
					// instead of a table.
					if (string.IsNullOrEmpty(password))
					{
						return string.Format(CultureInfo.CurrentCulture, "<span class=\"{0}\">{1}</span>",
							"quiet", Strings.PasswordIsEmpty);
					}

					Interop.IAdmSpellOutMap spellOutMap = GetSpellOutMap(context);

					StringBuilder htmlBuilder = new StringBuilder();
					htmlBuilder.Append("<table>");
					// One row is written per character. For example, "a1" produces two rows, each
					// holding the HTML-encoded character and the word the map returns for it.
					foreach (char passwordChar in password)
					{
						string strChar = passwordChar.ToString();
						string spelledOutChar = spellOutMap.GetWordForChar(strChar);
						htmlBuilder.AppendFormat(
							"<tr><td>{0}</td><td>&nbsp;-&nbsp;</td><td>{1}</td></tr>", System.Web.HttpUtility.HtmlEncode(strChar), spelledOutChar);
						htmlBuilder.AppendLine();
					}
					htmlBuilder.Append("</table>");

					return htmlBuilder.ToString();
				}
				catch (NotSupportedException e)
				{
					return CreateErrorResult(Strings.FeatureNotSupported, e.Message);
				}
			}

			private Interop.IAdmSpellOutMap GetSpellOutMap(IHttpContext context)
			{
				if (cachedSpellOutMap == null)
				{
					IAdmPasswordOps passwordOps = GetPasswordOps(context);
					cachedSpellOutMap = passwordOps.CreatePasswordSpellOutMap();
				}

				return cachedSpellOutMap;
			}
		}
	}
}
