/*
 * Presenter for a form that mail-enables directory objects. On load it finds the Exchange versions
 * of the targets and shows the administrative group drop-down only for Exchange 2007 or an unknown
 * version. The drop-down is filled through a domain Exchange operations object that is bound
 * lazily, cached in domainExchangeOps, and also used for X.400 address validation. When the base
 * class handles the form's Save, CreateOperation builds a MailEnablePendingOperation from the form
 * values. Bind or lookup errors are shown on the page and usually redirect back to the original
 * page.
 */
namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;
	
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Web.Common;
	using Daldalio.Adaxes.Web.Common.Controls;
	using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Web.ManageDirectory.Controls;
	using Daldalio.Adaxes.Web.Resources;
	using Daldalio.Adaxes.Interop;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Cache;
	using Daldalio.Adaxes.Interop.Adsi.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management;
	using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

	internal class ExchangeMailEnableControlPresenter : ExchangeTaskFormViewBaseControlPresenter
	{
		#region Private interface _IExchangeMailEnableControl

		internal interface _IExchangeMailEnableControl : _IExchangeTaskFormViewBaseControl
		{
			string Alias { get; }
			string MailAddress { get; }
			string MailAddressType { get; }
			IPropertyEditor AdministrativeGroupPropertyEditor { get; }
			IDropDownList AdministrativeGroupDropDownList { get; }
		}

		#endregion

		#region Constructors

		public ExchangeMailEnableControlPresenter(_IExchangeMailEnableControl view)
			: base(view)
		{
			// The base constructor subscribes its own Load handler first, so the base LoadView
			// runs before View_Load here.
			View.Load += View_Load;
		}

		#endregion

		/// <summary>
		/// Creates the operation
		/// </summary>
		/// <returns>
		/// The operation.
		/// </returns>
		protected override MultipleObjectsPendingOperation CreateOperation()
		{
			_IExchangeMailEnableControl view = (_IExchangeMailEnableControl) View;
			
			string statusMessage;

			// The status text is singular for one target and plural for several.
			if (view.TargetObjects.Count == 1)
				statusMessage = Strings.EstablishingEmailAddress;
			else
				statusMessage = Strings.EstablishingEmailAddresses;

			string administrativeGroup = null;
			// An empty selection, including a hidden drop-down, is passed on as null.
			if (!String.IsNullOrEmpty(view.AdministrativeGroupDropDownList.SelectedValue))
			{
				administrativeGroup = view.AdministrativeGroupDropDownList.SelectedValue;
			}

			return new MailEnablePendingOperation(
				view.TargetObjects, view.Context, new PendingOperationStatus(false, statusMessage),
				view.Alias, view.MailAddress, view.MailAddressType, administrativeGroup);
		}

		/// <summary>
		/// When no Exchange-capable domain is bound, this returns without validating. Otherwise
		/// ValidateX400Address throws for a bad address.
		/// </summary>
		public void ValidateX400MailAddress(string value)
		{
			// Get Exchange task object.
			IAdmManagedDomainExchangeOps domainExchangeOps = GetDomainExchangeOps();

			if (domainExchangeOps == null)
				return;

			// Throws exception if address is bad.
			domainExchangeOps.ValidateX400Address(value);
		}

		/// <summary>
		///		Retrieve Exchange enabled domain task object.
		/// </summary>
		private IAdmManagedDomainExchangeOps GetDomainExchangeOps()
		{
			// Only a non-null result is cached. When no domain qualifies, the lookup runs again on
			// every call.
			if (domainExchangeOps == null)
			{
				// Create cache for domains.
				ManagedDomainCache cache = new ManagedDomainCache(View.Context);

				// Get domains.
				foreach (DirectoryObjectInfo objectInfo in View.TargetObjects)
				{
					string objectDomainDNS = AdsiHelper.GetObjectDomain(objectInfo.Path);
					ManagedDomain managedDomain = cache.GetDomain(objectDomainDNS);

					// Each target in an operating, Exchange-capable domain binds again, so the
					// domain of the last such target is the one kept.
					if ((managedDomain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING) && managedDomain.IsExchangeSupported)
					{
						// Get operation interface.
						try
						{
							domainExchangeOps = (IAdmManagedDomainExchangeOps) managedDomain.BindToObject(View.Context);
						}
						catch(COMException ex)
						{
							// On a bind failure the error is shown, the user is redirected, and
							// null is returned, so nothing is cached.
							OperationResult operationResult =
								OperationResult.CreateErrorOperationResult(ex, null);
							View.Page.DisplayResult(operationResult);
							RedirectToOriginalPage();
							return null;
						}
					}
				}
			}

			return domainExchangeOps;
		}

		/// <summary>
		///		Returns Exchange administrative available groups.
		/// </summary>
		/// <returns>
		///		Available administrative groups.
		/// </returns>
		private IList<ExchangeAdminGroup> GetAvailableAdministrativeGroups()
		{
			IAdmManagedDomainExchangeOps domainExchangeOps = GetDomainExchangeOps();
			IAdmObjects groups = null;

			if (domainExchangeOps != null)
			{
				try
				{
					groups = domainExchangeOps.FindAvailableAdministrativeGroups();
				}
				catch (COMException ex)
				{
					OperationResult operationResult =
						OperationResult.CreateErrorOperationResult(ex, null);
					View.Page.DisplayResult(operationResult);
					RedirectToOriginalPage();
					return null;
				}
			}

			// This covers both having no operations object and finding no groups. The error is
			// shown without a redirect, and null becomes the drop-down's data source.
			if ((groups == null) || (groups.Count == 0))
			{
				OperationResult operationResult = new OperationResult(Strings.ErrorNotExchangeAdminGroups,
					OperationResultType.Error);
				View.Page.DisplayResult(operationResult);
				return null;
			}

			List<ExchangeAdminGroup> administrativeGroups = new List<ExchangeAdminGroup>(groups.Count);
			for (int i = 0; i < groups.Count; i++)
			{
				// Each item is cast to IAdmExchangeAdministrativeGroup before it is wrapped.
				IAdmExchangeAdministrativeGroup group = (IAdmExchangeAdministrativeGroup)groups.GetObject(i);
				ExchangeAdminGroup wrapper = new ExchangeAdminGroup(group);
				administrativeGroups.Add(wrapper);
			}

			return administrativeGroups;
		}

		private void View_Load(object sender, EventArgs eventArgs)
		{
			_IExchangeMailEnableControl view = (_IExchangeMailEnableControl) View;

			// When the form is hidden, the Exchange version query is skipped.
			if (view.FormView.Visible)
			{
				ExchangeQueriesHelper queriesHelper = new ExchangeQueriesHelper(NearestService);
				string[] paths = GetTargetObjectPaths();

				HashSet<ADM_EXCHANGE_VERSION> versions = null;
				try
				{
					versions = queriesHelper.GetExchangeServerVersions(paths, false);
				}
				catch (FeatureNotSupportedException)
				{
					// If the version query is not supported, the version is treated as unknown, so
					// the group selector is still offered.
					versions = new HashSet<ADM_EXCHANGE_VERSION>();
					versions.Add(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN);
				}

				// An empty result is also treated as unknown, which keeps the drop-down visible.
				if (versions.Count == 0)
				{
					versions.Add(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN);
				}

				if (versions.Contains(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007) ||
					versions.Contains(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN))
				{
					view.AdministrativeGroupPropertyEditor.Visible = true;
					view.AdministrativeGroupDropDownList.DataSource = GetAvailableAdministrativeGroups();
					// Each item's Path becomes the selected value, which CreateOperation passes on
					// as the administrative group.
					view.AdministrativeGroupDropDownList.DataValueField = "Path";
					view.AdministrativeGroupDropDownList.DataTextField = "DisplayName";
				}
				else
				{
					view.AdministrativeGroupPropertyEditor.Visible = false;
				}
			}
		}

		private IAdmManagedDomainExchangeOps domainExchangeOps;

		/// <summary>
		/// The char and string concatenation evaluates to "%mail%".
		/// </summary>
		public static readonly string MailAddressSubstitution = '%' + "mail" + '%';
	}
}
