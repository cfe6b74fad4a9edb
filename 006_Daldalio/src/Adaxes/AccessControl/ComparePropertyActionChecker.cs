/*
 * Checks a compare-property action before it runs. It finds the target's DN and fetches the
 * caller's access info for that object. It then fails the command unless the first requested
 * property may be read. Every failure except a vanished object is reported as a "no attribute or
 * value" error, not access denied. Postprocess does nothing.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	/// <summary>
	/// Determines whether the user has permission to executed "compare property action".
	/// </summary>
	/// <remarks>
	/// <para><see cref="ReadPropertiesChecker"/> is used to check whether the compared property is allowed to be read.</para>
	/// </remarks>
	public class ComparePropertyActionChecker : ReadPropertiesChecker
	{
		/// <summary>
		/// <see cref="BaseCommandChecker.CanCheck"/>
		/// </summary>
		/// <param name="command"><see cref="BaseCommandChecker.CanCheck"/></param>
		/// <returns><see cref="BaseCommandChecker.CanCheck"/></returns>
		protected override bool CanCheck(ICommand command)
		{
			if (command == null) throw new ArgumentNullException("command");

			return command.Action is IAdmComparePropertyAction;
		}

		protected override void Preprocess(ICommand command)
		{
			if (command == null) throw new ArgumentNullException("command");

			IAdmComparePropertyAction action = (IAdmComparePropertyAction)command.Action;

			var targetObject = AdsiHelper.GetPipelined<IAdmObject>(command.TargetObject, false);

			// An empty property list leaves nothing to check, so the command is not failed.
			object[] requestedProperties = (object[])action.RequestedProperties;

			if (requestedProperties.Length == 0)
			{
				return;
			}

			try
			{
				// Only DN and GUID paths can be turned into a DN; any other path type fails the
				// command.
				if (targetObject.ObjectInfo.Path.PathType != AdsPathType.DN
					&& targetObject.ObjectInfo.Path.PathType != AdsPathType.Guid)
				{
					FailCommandWithNoAttributeException(command, null);
					return;
				}

				// A GUID path holds no DN, so the object's own distinguishedName is checked.
				DN targetObjectDN = new DN(targetObject.ObjectInfo.Path.PathType == AdsPathType.Guid
					? (string)((IADs)targetObject).Get("distinguishedName")
					: targetObject.ObjectInfo.Path.DN);
				// A DN with no parent is treated as the root DSE, which changes how
				// IsPropertyAllowedToRead judges the property.
				bool isRootDSE
					= AdsiHelper.GetObjectParent(targetObjectDN) == null;
				// Security descriptor and read-property rights are requested for the single target
				// DN.
				var accessInfoByDNs =
					ObjectAccessInfoFetcher.GetAccessInfo(
						ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server),
						new[] { targetObjectDN },
						command.ClientContext.AccessToken,
						ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY | ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP);
				ObjectAccessInfo accessInfoByDN;
				// No access info for the DN: a target that no longer exists is reported as
				// missing, otherwise as having no such attribute.
				if (!accessInfoByDNs.TryGetValue(targetObjectDN, out accessInfoByDN))
				{
					if (!AdsiHelper.IsAlive(targetObject))
						FailCommand(command,
							new NoSuchObjectExceptionBuilder(targetObject.ObjectInfo.Path).CreateException());
					else
						FailCommandWithNoAttributeException(command, null);
					return;
				}

				// The compare action's property is taken from the first element of
				// RequestedProperties.
				if (!IsPropertyAllowedToRead((string)requestedProperties[0],
					accessInfoByDN, isRootDSE))
				{
					FailCommandWithNoAttributeException(command, null);
				}
			}
			catch (COMException exception)
			{
				// COM errors, such as a failed read of distinguishedName, become the no-attribute
				// error with the original error kept as the inner exception.
				FailCommandWithNoAttributeException(command, exception);
			}
		}

		private static void FailCommandWithNoAttributeException(ICommand command, Exception innerException)
		{
			// The Win32 code is wrapped as an HRESULT before the directory exception is built.
			DirectoryComException exception
				= new ComExceptionBuilder(ComHresult.FromWin32(
						ErrorDsNoAttributeOrValue),
					innerException)
					.CreateException();
			FailCommand(command, exception);
		}

		protected override void Postprocess(ICommand command)
		{
		}

		private const int ErrorDsNoAttributeOrValue = 8202;
	}
}
