/*
 * Defines an action that moves users' Exchange mailboxes. Its move parameters come from the
 * action's own configuration unless that is missing or marked UseDefault. In that case they are
 * taken from the exchangeTasks operation configured for users, and they may end up null. The
 * parameters decide whether the home page link needs confirmation and whether the search is
 * narrowed to users that have an archive.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;


namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents an action that moves Exchange mailboxes
	/// </summary>
	public class MoveExchangeMailboxHomeAction : TargetObjectHomeAction
	{
		#region Fields
		private MoveMailboxParametersElement configurationParameters;
		#endregion


		#region Constructor(s)
		public MoveExchangeMailboxHomeAction(MoveExchangeMailboxHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context)
		{
			if (actionElement == null)
				throw new ArgumentNullException("actionElement");


			// For example, Parameters present with UseDefault false are kept. Parameters present
			// with UseDefault true, or no Parameters at all, fall back to the shared user
			// operation settings.
			if (actionElement.Parameters != null && !actionElement.Parameters.UseDefault)
			{
				this.configurationParameters = actionElement.Parameters;
			}
			else
			{
				this.configurationParameters = GetDefaultConfigurationParameters(context);
			}

		}

		internal MoveExchangeMailboxHomeAction(Guid id, string name,
			TargetObjectSelectionInfo targetObjectSelectionInfo)
			: base(id, name, targetObjectSelectionInfo)
		{
		}
		#endregion


		#region Overriden properties
		public override string HomePageLinkConfirmation
		{
			get
			{
				// Confirmation is returned only when the target is selected automatically and the
				// parameters hide all UI elements; null parameters never ask for confirmation.
				if (TargetObjectSelectionInfo.IsObjectAutoSelected
					&& ConfigurationParameters != null
					&& ConfigurationParameters.IsAllUIElementsAreHidden)
				{
					return Confirmation;
				}

				return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/MoveExchangeMailboxHomeActionControl.ascx"; }
		}

		public override string SelectTargetObjectControlTitle
		{
			get
			{
				if (!AllowMultipleSelection)
				{
					return Strings.SelectUserToMoveMailbox;
				}
				else
				{
					return Strings.SelectUsersToMoveMailbox;
				}
			}
		}
		#endregion

		#region Overriden methods and properties
		protected override string GetActionSpecificSearchObjectFilter()
		{
			StringBuilder filter = new StringBuilder();

			filter.Append("(&");

			// The base filter lists users that have both mailNickname and homeMDB present.
			filter.Append(
				FilterBuilder.CreateObjectTypeFilter("user")
			);

			filter.Append(
				FilterBuilder.CreateAttributeHasValueFilter("mailNickname")
			);

			filter.Append(
				FilterBuilder.CreateAttributeHasValueFilter("homeMDB")
			);

			// When the mode is ArchiveOnly and HideFromUI is set, msExchArchiveDatabaseLink must
			// also be present.
			if (ConfigurationParameters != null &&
				ConfigurationParameters.Mode.Value == Configuration.Exchange.MoveMailboxMode.ArchiveOnly &&
				ConfigurationParameters.Mode.HideFromUI)
			{
				filter.Append(
					FilterBuilder.CreateAttributeHasValueFilter("msExchArchiveDatabaseLink")
				);
			}

			filter.Append(")");

			return filter.ToString();
		}
		#endregion

		#region Properties
		public MoveMailboxParametersElement ConfigurationParameters
		{
			get { return configurationParameters; }
		}
		#endregion

		private static MoveMailboxParametersElement GetDefaultConfigurationParameters(IHttpContext context)
		{
			DirectoryObjectOperationManager manager =
				DirectoryObjectOperationManager.GetInstance(context);

			DirectoryObjectAdditionalOperationInfo operationInfo =
				manager.GetAdditionalOperation("exchangeTasks", "user");

			// Returns null when no exchangeTasks operation exists for users or when it has no
			// parameters; the direct cast expects ExchangeTaskOperationParametersElement.
			if (operationInfo == null)
			{
				return null;
			}

			ExchangeTaskOperationParametersElement parameters = (ExchangeTaskOperationParametersElement)operationInfo.ConfigurationParameters;

			if (parameters == null)
			{
				return null;
			}

			return parameters.MoveMailboxProperties;
		}
	}
}
