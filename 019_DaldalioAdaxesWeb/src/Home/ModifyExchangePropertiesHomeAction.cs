/*
 * Defines an action that edits Exchange properties of one mail-enabled user, contact or group. The
 * configuration element supplies the recipient type and the property set. The constructor also
 * asks the nearest service whether an Office 365 tenant with Exchange exists, and that flag
 * changes the search filter. The recipient type drives both the selection title and the LDAP
 * filter, and a type not listed in the switch throws InvalidOperationException in each.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using IAdsiServer = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService;

namespace Daldalio.Adaxes.Web.Home
{
	/// <summary>
	/// Represents an action that modifies Exchange properties of
	/// an Active Directory object (user, contact, group)
	/// </summary>
	public class ModifyExchangePropertiesHomeAction : TargetObjectHomeAction
	{
		#region Fields
		private ExchangePropertiesElement exchangePropertiesConfigurationElement;
		private RecipientType recipentType;
		/// <summary>
		/// Set once in the configuration-based constructor; the internal constructor leaves it
		/// false.
		/// </summary>
		private bool o365TenantWithExchangeExist;
		#endregion


		#region Constructor(s)
		public ModifyExchangePropertiesHomeAction(
			ModifyExchangePropertiesHomeActionElement actionElement,
			IHttpContext context)
			: base(actionElement, context)
		{
			if (actionElement == null)
				throw new ArgumentNullException("actionElement");

			this.exchangePropertiesConfigurationElement = actionElement.ExchangeProperties;
			this.recipentType = actionElement.RecipientType;

			// Queried once per action instance, so the filter reflects the tenant state at the
			// moment of construction.
			IAdsiServer server =  AdaxesServiceFactory.Instance.GetNearestService(context);
			o365TenantWithExchangeExist = server.IsO365TenantWithExchangeExist(context);
		}

		/// <summary>
		/// Leaves the property element null, the recipient type at its default value and the tenant
		/// flag false.
		/// </summary>
		internal ModifyExchangePropertiesHomeAction(Guid id, string name,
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
				return null;
			}
		}

		public override string ControlPath
		{
			get { return "~/Home/UserControls/ModifyExchangePropertiesHomeActionControl.ascx"; }
		}

		public override bool AllowMultipleSelection
		{
			get { return false; }
		}

		public override string SelectTargetObjectControlTitle
		{
			get
			{
				switch (recipentType)
				{
					case RecipientType.MailboxEnabledUser:
					case RecipientType.MailEnabledUser:
						return Strings.SelectUser;
					case RecipientType.MailEnabledContact:
						return Strings.SelectContact;
					case RecipientType.MailEnabledGroup:
						return Strings.SelectGroup;
					case RecipientType.MailEnabledUserAndContact:
						return Strings.SelectUserOrContact;
					default:
						throw new InvalidOperationException();
				}
			}
		}
		#endregion

		#region Overriden methods and properties
		protected override string GetActionSpecificSearchObjectFilter()
		{
			// The filter is an AND of three parts: mailNickname present (only without a tenant),
			// the object type, and for the user types a homeMDB condition (also only without a
			// tenant). For example, MailboxEnabledUser without a tenant gives (& mailNickname
			// present, user, homeMDB present), while with a tenant only the user type stays inside
			// the (&...).
			StringBuilder filter = new StringBuilder();

			filter.Append("(&");

			if (!o365TenantWithExchangeExist)
			{
				filter.Append(
					FilterBuilder.CreateAttributeHasValueFilter("mailNickname")
				);
			}

			switch (recipentType)
			{
				case RecipientType.MailboxEnabledUser:
					filter.Append(
						FilterBuilder.CreateObjectTypeFilter("user")
					);

					if (!o365TenantWithExchangeExist)
					{
						// MailboxEnabledUser requires homeMDB to be present, while MailEnabledUser
						// and MailEnabledUserAndContact require it to be absent.
						filter.Append(
							FilterBuilder.CreateAttributeHasValueFilter("homeMDB")
						);
					}

					break;

				case RecipientType.MailEnabledUser:
					filter.Append(
						FilterBuilder.CreateObjectTypeFilter("user")
					);

					if (!o365TenantWithExchangeExist)
					{
						filter.Append(
							FilterBuilder.CreateAttributeDoesNotHaveValueFilter("homeMDB")
						);
					}

					break;

				case RecipientType.MailEnabledContact:
					filter.Append(
						FilterBuilder.CreateObjectTypeFilter("contact")
					);

					break;

				case RecipientType.MailEnabledGroup:
					filter.Append(
						FilterBuilder.CreateObjectTypeFilter("group")
					);

					break;

				// Users and contacts share one type filter; the homeMDB-absent condition then
				// excludes any user that has that attribute.
				case RecipientType.MailEnabledUserAndContact:
					filter.Append(
						FilterBuilder.CreateObjectTypesFilter(new[] { "user", "contact" })
					);

					if (!o365TenantWithExchangeExist)
					{
						filter.Append(
							FilterBuilder.CreateAttributeDoesNotHaveValueFilter("homeMDB")
						);
					}

					break;

				default:
					throw new InvalidOperationException();
			}

			// Closes the (& opened at the start; every case adds at least the type filter, so the
			// AND always has one operand or more.
			filter.Append(")");

			return filter.ToString();
		}
		#endregion

		#region Properties
		public ExchangePropertiesElement ExchangePropertiesConfigurationElement
		{
			get { return exchangePropertiesConfigurationElement; }
		}

		public bool O365TenantWithExchangeExist
		{
			get { return o365TenantWithExchangeExist; }
		}
		#endregion
	}
}
