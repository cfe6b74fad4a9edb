using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;

namespace Daldalio.Adaxes.AccessControl
{
	#region GetPropertiesAction property access checker

	/// <summary>
	/// Checker of access rights to <see cref="IAdmObject" /> object property values,
	/// related to <see cref="IAdmGetPropertiesAction" /> actions.
	/// </summary>
	public class GetPropertiesActionChecker : ReadPropertiesChecker
	{
		#region IAdmObjectPropertyAccess2 Members

		/// <summary>
		/// Determines whether the command handler instance can handle the specified command.
		/// The command should be successfully checked if this method returns <b>false</b>.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		/// <returns>
		/// <b>true</b> if the instance can handle the specified command, <b>false</b> otherwise.
		/// </returns>
		protected override bool CanCheck(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			// Filtering happens after execution in Postprocess, so Preprocess does nothing.
			return command.Action is IAdmGetPropertiesAction;
		}

		/// <summary>
		/// Preprocesses the specified command.
		/// Always call this method before command executing.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		protected override void Preprocess(ICommand command)
		{
		}

		/// <summary>
		/// Postprocesses the specified command.
		/// This method should be called after successful command execution
		/// if the command was preprocessed in the <b>decidePostprocessing</b> mode. If not, do nothing.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		protected override void Postprocess(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			// Compare actions leave this method before Result is cast to a property list.
			if (command.Action is IAdmComparePropertyAction)
			{
				return;
			}

			IADsPropertyList ldapProperties = (IADsPropertyList) command.Result;
			if (ldapProperties == null)
			{
				return;
			}

			// Unbound targets are returned unfiltered.
			if (!command.TargetObject.ObjectInfo.Bound)
			{
				return;
			}

			try
			{
				//Properties of objects with a path other than LDAP or unspecified are not returned.
				if (command.TargetObject.ObjectInfo.Path.PathType != AdsPathType.DN &&
					command.TargetObject.ObjectInfo.Path.PathType != AdsPathType.RootDse)
				{
					ldapProperties.PurgePropertyList();
					return;
				}

				// RootDSE properties are returned without any filtering.
				if (command.TargetObject.ObjectInfo.Path.PathType == AdsPathType.RootDse)
				{
					return;
				}

				IAdmObject pipelinedTargetObject = AdsiHelper.GetPipelined<IAdmObject>(command.TargetObject, false);
				DN objectDN = new DN(pipelinedTargetObject.ObjectInfo.Path.DN);
				// True when the DN has no parent; the per-property read check receives it.
				bool isObjectRoot = (AdsiHelper.GetObjectParent(objectDN) == null);

				ObjectAccessInfo accessInfo;

				//Filter out property values:
				//  reading properties, the security descriptor and the system ACL is verified.
				ADS_RIGHTS_ENUM accessAskedFor = ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY |
					ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL |
					ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP;
				IDictionary<DN, ObjectAccessInfo> accessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
					ServerInfoFactory.GetServerInfo(pipelinedTargetObject.ObjectInfo.Path.Server),
					new DN[] { objectDN }, command.ClientContext.AccessToken, accessAskedFor);

				// No access entry for the object, so every property is removed.
				if (!accessInfos.TryGetValue(objectDN, out accessInfo))
				{
					ldapProperties.PurgePropertyList();
					return;
				}

				//Screening phase: remove sandboxed properties and sandboxed values from security descriptors.
				List<string> allowedToReadPropertyNames = new List<string>();
				List<IADsPropertyEntry> modifiedPropertyEntries = new List<IADsPropertyEntry>();
				for (int i = 0; i < ldapProperties.PropertyCount; i++)
				{
					IADsPropertyEntry entry = (IADsPropertyEntry)ldapProperties.Item(i);
					// Names that fail the read check are collected and removed after the loop. The
					// security descriptor screening below runs only for readable properties.
					if (!IsPropertyAllowedToRead(entry.Name, accessInfo, isObjectRoot))
					{
						allowedToReadPropertyNames.Add(entry.Name);

						//Go next and do not check additional settings
						continue;
					}

					//Security descritors need more additional screening
					if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "ntSecurityDescriptor"))
					{
						// Rewritten only when read control or SACL access is not granted. Each
						// value is changed in place, and the entry is put back after the loop.
						if (!AccessControlHelper.IsRightGranted(accessInfo.ReadControl) ||
							!AccessControlHelper.IsRightGranted(accessInfo.AccessSacl))
						{
							IADsSecurityDescriptor[] values = AdsPropertyEntry.ExtractRawValues<IADsSecurityDescriptor>(entry, false);
							object[] newValues = new object[values.Length];
							for (int j = 0; j < values.Length; j++)
							{
								newValues[j] = new AdsPropertyValue(CheckSecurityDescriptor(values[j],
									accessInfo), ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR);
							}

							entry.Values = newValues;
							modifiedPropertyEntries.Add(entry);
						}
					}
				}

				//We cannot call IADsPropertyList.PutPropertyItem() in the loop above because
				//  IEnumVARIANT enumerator becomes invalid if properties change.
				foreach (IADsPropertyEntry propertyEntry in modifiedPropertyEntries)
				{
					ldapProperties.PutPropertyItem(propertyEntry);
				}

				//We cannot call IADsPropertyList.ResetPropertyItem() in the loop above because
				//  IEnumVARIANT enumerator becomes invalid if properties change.
				foreach (string propertyName in allowedToReadPropertyNames)
				{
					ldapProperties.ResetPropertyItem(propertyName);
				}
			}
			catch (Exception)
			{
				//Purging is required to avoid incomplete result!
				ldapProperties.PurgePropertyList();
				throw;
			}
		}

		private static IADsSecurityDescriptor CheckSecurityDescriptor(
			IADsSecurityDescriptor value, ObjectAccessInfo accessInfo)
		{
			// Unspecified (null) counts as deny, so only an explicit allow keeps these parts.
			bool cannotReadControl = !accessInfo.ReadControl.HasValue ||
				accessInfo.ReadControl.Value == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY;
			bool cannotAccessSacl = !accessInfo.AccessSacl.HasValue ||
				accessInfo.AccessSacl.Value == ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY;

			// Clearing the parts also drops their present and defaulted flags, so the descriptor
			// does not claim data it no longer holds. Example: ReadControl allowed with AccessSacl
			// null strips only the SACL.
			if (cannotReadControl)
			{
				//Source for nulling: http://platformsdk.microsoft.com/library/DevAccSys/17655.htm
				value.Owner = null;
				value.OwnerDefaulted = false;
				value.Group = null;
				value.GroupDefaulted = false;
				value.DiscretionaryAcl = null;
				value.Control &= ~SECURITY_DESCRIPTOR_CONTROL.SE_DACL_PRESENT
					& ~SECURITY_DESCRIPTOR_CONTROL.SE_DACL_DEFAULTED
					& ~SECURITY_DESCRIPTOR_CONTROL.SE_OWNER_DEFAULTED
					& ~SECURITY_DESCRIPTOR_CONTROL.SE_GROUP_DEFAULTED;
			}

			if (cannotAccessSacl)
			{
				//Source for nulling: http://platformsdk.microsoft.com/library/DevAccSys/17655.htm
				value.SystemAcl = null;
				value.Control &= ~SECURITY_DESCRIPTOR_CONTROL.SE_SACL_PRESENT;
			}

			return value;
		}
		#endregion
	}
	#endregion
}
