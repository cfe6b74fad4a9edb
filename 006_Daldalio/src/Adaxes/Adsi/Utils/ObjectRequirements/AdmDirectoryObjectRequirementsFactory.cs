/*
 * Picks a concrete requirements builder based on the target in the supplied args and returns the
 * result of that builder's Create. The args must be an AdmDirectoryObjectRequirementsArgs, because
 * every branch passes the cast instance to its builder. The factory derives from
 * MarshalByRefObjectBase and returns a null lifetime service, so remote clients can keep calling
 * it without its lease expiring.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
	/// <summary>
	/// Creates instances of DirectoryObjectRequirements class.
	/// </summary>
	[ComVisible(true)]
	public class AdmDirectoryObjectRequirementsFactory
		: Daldalio.Remoting.MarshalByRefObjectBase
		, IAdmDirectoryObjectRequirementsFactory
	{
		public IAdmDirectoryObjectRequirements Create(IAdmDirectoryObjectRequirementsArgs args)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(args, "args");

			// This cast throws InvalidCastException if args is another implementation of the
			// interface, and it runs before the switch, so that happens for every target.
			var admArgs = (AdmDirectoryObjectRequirementsArgs)args;

			DirectoryObjectRequirementsBase implementation;

			switch (args.Target)
			{
				case DirectoryObjectRequirementsTarget.PropertyValue:
					// A missing or non-string parameter yields null and falls through to the
					// general property-value builder.
					var propertyName = args.GetParameter("propertyName") as string;
					// Only adm-ManagedByList, compared ignoring case, gets the owners builder, so
					// "ADM-MANAGEDBYLIST" also matches.
					if (propertyName != null && propertyName.Equals(
						"adm-ManagedByList", StringComparison.OrdinalIgnoreCase))
					{
						implementation = new DirectoryObjectRequirementsOwners(admArgs);
					}
					else
					{
						implementation = new DirectoryObjectRequirementsPropertyValue(admArgs);
					}
					break;

				// Both group-membership directions share a single builder.
				case DirectoryObjectRequirementsTarget.MemberOf:
				case DirectoryObjectRequirementsTarget.Members:
					implementation = new DirectoryObjectRequirementsGroupMembership(admArgs);
					break;

				case DirectoryObjectRequirementsTarget.ExchangeDeliveryOptionsForwardTo:
					implementation = new DirectoryObjectRequirementsExchangeForwardTo(admArgs);
					break;

				case DirectoryObjectRequirementsTarget.ExchangeMessageApprovalModerator:
				case DirectoryObjectRequirementsTarget.ExchangeBookingDelegatesPolicyUsers:
				case DirectoryObjectRequirementsTarget.ExchangeCalendarPermissions:
				case DirectoryObjectRequirementsTarget.ExchangeBookingDelegates:
				case DirectoryObjectRequirementsTarget.ExchangeDelegationSendOnBehalf:
				case DirectoryObjectRequirementsTarget.ExchangeDeliveryRestrictionsSender:
				case DirectoryObjectRequirementsTarget.ExchangeMessageApprovalSender:
				case DirectoryObjectRequirementsTarget.ExchangeDelegationSendAs:
				case DirectoryObjectRequirementsTarget.ExchangeDelegationMailboxRights:
					implementation = new DirectoryObjectRequirementsExchange(admArgs);
					break;

				// Any target not listed here throws NotSupportedException.
				default:
					throw new NotSupportedException();
			}

			return implementation.Create();
		}

		/// <summary>
		/// Returning null from InitializeLifetimeService gives the remoted object an infinite
		/// lease, so it lives as long as its AppDomain.
		/// </summary>
		[System.Security.SecurityCritical]
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
