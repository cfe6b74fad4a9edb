/*
 * Recognizes a property-setting action on a managed domain that clears both userPrincipalName and
 * unicodePwd, and renders it as unregistering the domain in a single primary phrase built from the
 * target's display name.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.DisplayData;
using System.Globalization;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData
{
	/// <summary>
	/// Formats SetProperties("userPrincipalName", "unicodePwd") as Unregister Domain.
	/// </summary>
	internal class SetPropertiesActionUnregisterDomainFormatter : SetPropertiesActionFormatter
	{
		// <inheritdoc/>
		public override bool CanFormat(SetPropertiesAction action, IAdmObject obj)
		{
			// Only managed-domain targets qualify; the same property change on any other object is
			// rejected.
			if (!(obj is IAdmManagedDomain))
			{
				return false;
			}

			// Exactly two properties are allowed and the next check requires them to be these two,
			// so no other property can slip in.
			if (action.AdmPropertyList.PropertyCount != 2)
			{
				return false;
			}

			if (!action.AdmPropertyList.ContainsEntry("userPrincipalName") || !action.AdmPropertyList.ContainsEntry("unicodePwd"))
			{
				return false;
			}

			IADsPropertyEntry upnEntry = action.AdmPropertyList.GetEntryWithoutCloning("userPrincipalName");
			IADsPropertyEntry pwdEntry = action.AdmPropertyList.GetEntryWithoutCloning("unicodePwd");

			// Both entries must be clear operations; writing a new value to either one is not an
			// unregistration.
			if (upnEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR || pwdEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
			{
				return false;
			}

			return true;
		}


		// <inheritdoc/>
		public override void BuildDisplayData(SetPropertiesAction action, BuildDisplayDataContext context)
		{
			// "unregister domain example.com"
			string unregisterDomainAction = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ManagedDomainUnregisterPresentCapitalized, context.GetTargetObjectDisplayName());

			context.ResultBuilder.SetPrimaryItem(
				xml: unregisterDomainAction
			);
		}


		// <inheritdoc/>
		public override bool CanOperationNameContainAdditionalData()
		{
			return false;
		}
	}
}
