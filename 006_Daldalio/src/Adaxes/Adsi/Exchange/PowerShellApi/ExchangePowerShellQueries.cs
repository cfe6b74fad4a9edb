/*
 * Runs Exchange PowerShell Get- commands through an executor and returns results in the order of
 * the requested ids. Batch lookups go through the generic CallGetExchangeObjectCommand. Its outer
 * overload retries with a halved page size when the server rejects the filter. Its inner overload
 * splits the ids into pages of "-or" filters built by BuildFilter, runs one command per page, and
 * maps the returned objects back to their input positions through an
 * ExchangeRecipientIdDescriptor, leaving null where nothing matched. GetRecipientType looks up a
 * single identity and treats a not-found remote error as no recipient. The executor is disposed
 * with this object only when disposeExecutor is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal sealed class ExchangePowerShellQueries : IDisposable
	{
	    /// <summary>
	    /// GetRecipientType reads a remote error of this type as "no such recipient" and returns
	    /// None instead of throwing.
	    /// </summary>
	    private static readonly string remoteExceptionMailboxTypeName = "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException";

		private readonly IPowerShellCommandExecutor cmdExecutor;
		/// <summary>
		/// When this is false, Dispose leaves the executor alone, so a caller can share one
		/// executor across several query objects.
		/// </summary>
		private readonly bool disposeExecutor;

		public ExchangePowerShellQueries(IPowerShellCommandExecutor cmdExecutor, bool disposeExecutor = true)
		{
		    this.cmdExecutor = cmdExecutor;
		    this.disposeExecutor = disposeExecutor;
		}

		public void Dispose()
		{
			if (this.disposeExecutor)
			{
				this.cmdExecutor.Dispose();
			}
		}

		public ExchangeRecipientType[] GetRecipientTypes(IList<string> ids, ExchangeRecipientIdDescriptor idDescriptor, CancellationToken cancellationToken)
		{
			if (ids.Count == 0)
			{
				return Array.Empty<ExchangeRecipientType>();
			}

			var recipients = this.CallGetExchangeObjectCommand<ReducedRecipientPropertySet, GetRecipientCommand>(ids, idDescriptor, cancellationToken);
			// Ids with no match come back as null and map to None, so the result has the same
			// length and order as ids.
			return Array.ConvertAll(recipients, recipient => recipient != null ? ToExchangeRecipientType(recipient.RecipientTypeDetails) : ExchangeRecipientType.None);
		}

		public ExchangeRecipientType GetRecipientType(string id)
		{
			GetRecipientCommand getRecipientCommand = new GetRecipientCommand()
			{
				Identity = id
			};

			try
			{
				// A single id is passed as Identity rather than as a filter. Only the first
				// returned object is used.
				cmdExecutor.Execute(getRecipientCommand);
				var recipients = getRecipientCommand.GetResultObjects();
				if (recipients.Count == 0)
					return ExchangeRecipientType.None;

				return ToExchangeRecipientType(recipients[0].RecipientTypeDetails);
			}
			catch (RemoteException e)
			{
				// The not-found error can surface either as a RemoteException with a serialized
				// remote exception or as an ExchangeOnlinePSException. Both forms map to None,
				// while any other RemoteException is rethrown.
				if (e.SerializedRemoteException != null &&
				    PowerShellHelper.IsInstanceOfType(e.SerializedRemoteException, remoteExceptionMailboxTypeName))
				{
					return ExchangeRecipientType.None;
				}

				throw;
			}
			catch (ExchangeOnlinePSException e) when (e.IsRemoteExceptionInstanceOf(remoteExceptionMailboxTypeName))
			{
				return ExchangeRecipientType.None;
			}
		}

		public MailEnabledGroupPropertySet[] GetDistributionGroups(IList<string> ids, ExchangeRecipientIdDescriptor idDescriptor, CancellationToken cancellationToken)
		{
			return this.CallGetExchangeObjectCommand<MailEnabledGroupPropertySet, GetDistributionGroupCommand>(
				ids, idDescriptor, cancellationToken);
		}

		public MailEnabledGroupPropertySet GetDistributionGroup(string id, ExchangeRecipientIdDescriptor idDescriptor, CancellationToken cancellationToken)
		{
			// A null descriptor defaults to ExternalDirectoryObjectId. The batch call returns one
			// slot per id, so [0] exists and is null when the group is not found.
			return this.GetDistributionGroups(new[] { id }, idDescriptor ?? ExchangeRecipientIdDescriptor.ExternalDirectoryObjectId, cancellationToken)[0];
		}

		public UserPropertySet[] GetUsers(IList<string> ids, ExchangeRecipientIdDescriptor idDescriptor, CancellationToken cancellationToken)
		{
			return this.CallGetExchangeObjectCommand<UserPropertySet, GetUserCommand>(
				ids, idDescriptor, cancellationToken);
		}

		public int?[] GetResourceCapacities(IList<string> ids, ExchangeRecipientIdDescriptor idDescriptor, CancellationToken cancellationToken)
		{
			if (ids.Count == 0)
			{
				return Array.Empty<int?>();
			}

			var propSets = this.CallGetExchangeObjectCommand<MailboxPropertySet, GetMailboxParametersCommand>(
				ids, idDescriptor, cancellationToken);

			// Ids with no matching mailbox give null capacities.
			return Array.ConvertAll(propSets, ps => ps?.ResourceCapacity);
		}

		/// <summary>
		/// Tries up to three times with page sizes 128, 64 and 32, retrying only when the server
		/// reports an ADFilterException. For example, a filter rejected at 128 ids per page is
		/// rebuilt at 64. Any other exception, including cancellation, propagates immediately. An
		/// ADFilterException on the third attempt is rethrown.
		/// </summary>
		private TPropSet[] CallGetExchangeObjectCommand<TPropSet, TCmd>(IList<string> ids, ExchangeRecipientIdDescriptor idDescriptor, CancellationToken cancellationToken)
			where TPropSet : ADObjectPropertySet, new()
			where TCmd : GetExchangeObjectCommand<TPropSet>, new()
		{
			if (ids.Count == 0)
			{
				// An empty id list returns an empty array without running any command.
				return Array.Empty<TPropSet>();
			}

			const int maxFilterLength = 128;
			const int maxAttempts = 3;

			int pageSize = maxFilterLength;
			TPropSet[] result = null;

			for (int attempt = 0; attempt < maxAttempts; attempt++, pageSize /= 2)
			{
				try
				{
					// Each attempt queries every id again, including pages that succeeded in an
					// earlier attempt.
					result = this.CallGetExchangeObjectCommand<TPropSet, TCmd>(ids, pageSize, idDescriptor, cancellationToken);
				}
				catch (RemoteException e) when (PowerShellHelper.IsOfType(e.SerializedRemoteException, "Microsoft.Exchange.Data.Directory.ADFilterException"))
				{
					if (attempt == maxAttempts - 1)
					{
						throw;
					}
					continue;
				}
				catch (ExchangeOnlinePSException e) when (e.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Data.Directory.ADFilterException"))
				{
					if (attempt == maxAttempts - 1)
					{
						throw;
					}
					continue;
				}

				// This line is reached only after an attempt succeeds, and it ends the retry loop.
				break;
			}

			return result;
		}

		/// <summary>
		/// Splits ids into pages of pageSize, so 300 ids at 128 give pages starting at 0, 128 and
		/// 256 with 128, 128 and 44 ids. Returned objects are collected by their id, compared
		/// case-insensitively, and placed back by input position. Duplicate input ids receive the
		/// same object, and unmatched positions stay null.
		/// </summary>
		private TPropSet[] CallGetExchangeObjectCommand<TPropSet, TCmd>(IList<string> ids, int pageSize, ExchangeRecipientIdDescriptor idDescriptor, CancellationToken cancellationToken)
			where TPropSet : ADObjectPropertySet, new()
			where TCmd : GetExchangeObjectCommand<TPropSet>, new()
		{
			var propertySets = new Dictionary<string, TPropSet>(ids.Count, StringComparer.OrdinalIgnoreCase);
			for (int start = 0; start < ids.Count; start += pageSize)
			{
				// Cancellation is checked before each page, so a request stops between commands
				// rather than during one.
				cancellationToken.ThrowIfCancellationRequested();

				var getRecipientCommand = new TCmd() { Filter = BuildFilter(ids, start, pageSize, idDescriptor) };
				cmdExecutor.Execute(getRecipientCommand);

				var recipients = getRecipientCommand.GetResultObjects();
				foreach (var recipient in recipients)
				{
					// The key comes from the same descriptor that built the filter. If an object
					// is returned twice, the later copy overwrites the earlier one.
					propertySets[idDescriptor.GetIdFromObject(recipient)] = recipient;
				}
			}

			var result = new TPropSet[ids.Count];
			for (int i = 0; i < ids.Count; i++)
			{
				if (propertySets.TryGetValue(ids[i], out var ps))
				{
					result[i] = ps;
				}
			}
			return result;
		}

		/// <summary>
		/// Produces count equality tests joined by " -or ", each in the form "&lt;property&gt; -eq
		/// '&lt;id&gt;'" with the id passed through PowerShellHelper.EncodeString. For example, two
		/// ids with the Name descriptor give the shape Name -eq '…' -or Name -eq '…'.
		/// </summary>
		private static string BuildFilter(IList<string> ids, int startIndex, int count, ExchangeRecipientIdDescriptor idDescriptor)
		{
			var builder = new StringBuilder();

			const string matchTemplate = "{0} -eq '{1}'";

			for (int i = 0; i < count; i++)
			{
				int currentIndex = startIndex + i;
				// The last page can be shorter than count, so building stops at the end of the
				// list.
				if (currentIndex >= ids.Count)
				{
					break;
				}

				var id = ids[currentIndex];
				// The separator goes only between terms, never before the first.
				if (i > 0)
				{
					builder.Append(" -or ");
				}

				builder.AppendFormat(CultureInfo.InvariantCulture, matchTemplate,
					idDescriptor.FilterPropertyName, PowerShellHelper.EncodeString(id));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Collapses detailed recipient types into coarser categories. Remote variants fold into
		/// their on-premises counterparts, team mailboxes count as UserMailbox, group mailboxes and
		/// dynamic groups count as MailGroup, and recipients without a mailbox map to None.
		/// </summary>
		public static ExchangeRecipientType ToExchangeRecipientType(PSRecipientTypeDetails value)
		{
			switch (value)
			{
				case PSRecipientTypeDetails.None:
				case PSRecipientTypeDetails.User:
				case PSRecipientTypeDetails.Contact:
				case PSRecipientTypeDetails.UniversalDistributionGroup:
				case PSRecipientTypeDetails.UniversalSecurityGroup:
				case PSRecipientTypeDetails.NonUniversalGroup:
				case PSRecipientTypeDetails.DisabledUser:
				case PSRecipientTypeDetails.LinkedUser:
				case PSRecipientTypeDetails.Computer:
					return ExchangeRecipientType.None;

				case PSRecipientTypeDetails.UserMailbox:
				case PSRecipientTypeDetails.LegacyMailbox:
				case PSRecipientTypeDetails.RemoteUserMailbox:
				case PSRecipientTypeDetails.TeamMailbox:
				case PSRecipientTypeDetails.RemoteTeamMailbox:
					return ExchangeRecipientType.UserMailbox;
				case PSRecipientTypeDetails.LinkedMailbox:
					return ExchangeRecipientType.LinkedMailbox;
				case PSRecipientTypeDetails.SharedMailbox:
				case PSRecipientTypeDetails.RemoteSharedMailbox:
					return ExchangeRecipientType.SharedMailbox;
				case PSRecipientTypeDetails.RoomMailbox:
				case PSRecipientTypeDetails.RemoteRoomMailbox:
					return ExchangeRecipientType.RoomMailbox;
				case PSRecipientTypeDetails.EquipmentMailbox:
				case PSRecipientTypeDetails.RemoteEquipmentMailbox:
					return ExchangeRecipientType.EquipmentMailbox;

				case PSRecipientTypeDetails.MailContact:
				case PSRecipientTypeDetails.MailForestContact:
					return ExchangeRecipientType.MailContact;

				case PSRecipientTypeDetails.MailUser:
				case PSRecipientTypeDetails.GuestMailUser:
					return ExchangeRecipientType.MailUser;
				case PSRecipientTypeDetails.MailUniversalDistributionGroup:
				case PSRecipientTypeDetails.MailNonUniversalGroup:
				case PSRecipientTypeDetails.MailUniversalSecurityGroup:
				case PSRecipientTypeDetails.DynamicDistributionGroup:
				case PSRecipientTypeDetails.GroupMailbox:
					return ExchangeRecipientType.MailGroup;
				case PSRecipientTypeDetails.PublicFolderMailbox:
					return ExchangeRecipientType.PublicFolderMailbox;

				case PSRecipientTypeDetails.SystemAttendantMailbox:
				case PSRecipientTypeDetails.SystemMailbox:
				case PSRecipientTypeDetails.ArbitrationMailbox:
				case PSRecipientTypeDetails.DiscoveryMailbox:
				case PSRecipientTypeDetails.MonitoringMailbox:
					return ExchangeRecipientType.SystemMailbox;

				// Any value not listed above also maps to None.
				default:
					return ExchangeRecipientType.None;
			}
		}
	}

	/// <summary>
	/// Pairs the property name used in a filter with an accessor that reads the same id from a
	/// returned object. Both must refer to the same property, or the batch lookup cannot match
	/// results and leaves their slots null. Two shared instances are provided:
	/// ExternalDirectoryObjectId and Name.
	/// </summary>
	abstract class ExchangeRecipientIdDescriptor
	{
		public abstract string FilterPropertyName { get; }
		public abstract string GetIdFromObject(ADObjectPropertySet obj);

		public static readonly ExchangeRecipientIdDescriptor ExternalDirectoryObjectId = new ExternalDirectoryObjectIdDescriptor();
		public static readonly ExchangeRecipientIdDescriptor Name = new NameObjectIdDescriptor();

		private class ExternalDirectoryObjectIdDescriptor : ExchangeRecipientIdDescriptor
		{
			public override string FilterPropertyName
			{
				get { return "ExternalDirectoryObjectId"; }
			}

			public override string GetIdFromObject(ADObjectPropertySet obj)
			{
				return obj.ExternalDirectoryObjectId;
			}
		}

		private class NameObjectIdDescriptor : ExchangeRecipientIdDescriptor
		{
			public override string FilterPropertyName => "Name";

			public override string GetIdFromObject(ADObjectPropertySet obj)
			{
				return obj.Name;
			}
		}
	}
}
