/*
 * Declares the adapter through which mail-parameter code reaches an Exchange API: its version, a
 * security descriptor source, object and principal reference converters, settable saved proxy
 * addresses and accept and reject sender lists, identity lookup, identity-scoped command
 * execution, creating a calendar processing command and loading auto-reply configuration. A
 * get-command interface adds a result property set, and a Microsoft 365 variant adds an on-premise
 * remote mailbox check and on-premise command execution.
 */
using System;
using System.Management.Automation;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	/// <summary>
	/// Bits combine, so both reply messages together give 2 | 4 = 6.
	/// </summary>
	[System.Flags]
	internal enum AutomaticReplyConfigurationType
	{
		None = 0,
		ExternalAudienceScope = 1,
		ExternalReplyMessage = 2,
		InternalReplyMessage = 4,
	}

	internal interface IMailParametersExchangeApiAdapter
	{
		ADM_EXCHANGE_VERSION ApiVersion { get; }
		IPowerShellSecurityDescriptorProvider SecurityDescriptorProvider { get; }
		IAdmObjectReferenceConverter ObjectReferenceConverter { get; }
		IAdmObjectReferenceConverter PrincipalReferenceConverter { get; }

		AdmExchangeProxyAddress[] SavedProxyAddresses { get; set; }
		AdmObjectReference[] SavedAcceptMessagesOnlyFrom { get; set; }
		AdmObjectReference[] SavedRejectMessagesOnlyFrom { get; set; }

		string GetTargetObjectIdentity(IAdmObject targetObject);
		void ExecuteIdentityPSCommand(IIdentityPowerShellCommand command, IAdmObject targetObject);
		GetCalendarProcessingBaseCommand CreateGetCalendarProcessingCommand();
		AdmExchangeMailboxAutoReplyConfiguration LoadAutoReplyConfiguration(IAdmObject targetObject);
	}

	internal interface IGetMailParametersCommandBase : IIdentityPowerShellCommand
	{
		MailRecipientPropertySet ResultPropertySet { get; set; }
	}

	internal interface IMailParametersM365ExchangeApiAdapter : IMailParametersExchangeApiAdapter
	{
		bool HasOnPremiseRemoteMailbox(Operations.TargetObjectExchangeOperation operation, out IAdmObject remoteMailboxHolder);
		void ExecuteIdentityPSCommandOnPremise(IIdentityPowerShellCommand command, IAdmObject targetObject);
	}
}
