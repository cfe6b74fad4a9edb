/*
 * Groups eleven nested elements, one for each area of Exchange properties (general settings,
 * addresses, delegation, mail flow and so on), each holding its own switches. MailTip and
 * CalendarSettings share the generic ExchangePropertyGroupElement type. Equality and hashing work
 * over the property values rather than object identity, so two elements loaded separately with the
 * same settings compare equal.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
	public class ExchangePropertiesElement : ConfigurationElement, IEquatable<ExchangePropertiesElement>
	{
		[ConfigurationProperty( "general" )]
		public ExchangePropertyGeneralSettingsElement General
		{
			get
			{
				return (ExchangePropertyGeneralSettingsElement)this["general"];
			}
			set
			{
				this["general"] = value;
			}
		}

		[ConfigurationProperty( "emailAddresses" )]
		public ExchangePropertyEmailAddressesElement EmailAddresses
		{
			get
			{
				return (ExchangePropertyEmailAddressesElement)this["emailAddresses"];
			}
			set
			{
				this["emailAddresses"] = value;
			}
		}

		[ConfigurationProperty( "mailboxUsage" )]
		public ExchangePropertyMailboxUsageElement MailboxUsage
		{
			get
			{
				return (ExchangePropertyMailboxUsageElement)this["mailboxUsage"];
			}
			set
			{
				this["mailboxUsage"] = value;
			}
		}

		[ConfigurationProperty( "mailTip" )]
		public ExchangePropertyGroupElement MailTip
		{
			get
			{
				return (ExchangePropertyGroupElement)this["mailTip"];
			}
			set
			{
				this["mailTip"] = value;
			}
		}

		[ConfigurationProperty( "delegation" )]
		public ExchangePropertyDelegationElement Delegation
		{
			get
			{
				return (ExchangePropertyDelegationElement)this["delegation"];
			}
			set
			{
				this["delegation"] = value;
			}
		}

		[ConfigurationProperty( "deliveryManagement" )]
		public ExchangePropertyDeliveryManagementElement DeliveryManagement
		{
			get
			{
				return (ExchangePropertyDeliveryManagementElement)this["deliveryManagement"];
			}
			set
			{
				this["deliveryManagement"] = value;
			}
		}

		[ConfigurationProperty( "messageApproval" )]
		public ExchangePropertyMessageApprovalElement MessageApproval
		{
			get
			{
				return (ExchangePropertyMessageApprovalElement)this["messageApproval"];
			}
			set
			{
				this["messageApproval"] = value;
			}
		}

		[ConfigurationProperty( "mailFlowSettings" )]
		public ExchangePropertyMailFlowSettingsElement MailFlowSettings
		{
			get
			{
				return (ExchangePropertyMailFlowSettingsElement)this["mailFlowSettings"];
			}
			set
			{
				this["mailFlowSettings"] = value;
			}
		}

		[ConfigurationProperty( "calendarSettings" )]
		public ExchangePropertyGroupElement CalendarSettings
		{
			get
			{
				return (ExchangePropertyGroupElement)this["calendarSettings"];
			}
			set
			{
				this["calendarSettings"] = value;
			}
		}

		[ConfigurationProperty( "automaticRepliesSettings" )]
		public ExchangePropertyAutomaticRepliesElement AutomaticRepliesSettings
		{
			get
			{
				return (ExchangePropertyAutomaticRepliesElement)this["automaticRepliesSettings"];
			}
			set
			{
				this["automaticRepliesSettings"] = value;
			}
		}

		[ConfigurationProperty( "mailboxFeaturesSettings" )]
		public ExchangePropertyMailboxFeaturesSettingsElement MailboxFeaturesSettings
		{
			get
			{
				return (ExchangePropertyMailboxFeaturesSettingsElement)this["mailboxFeaturesSettings"];
			}
			set
			{
				this["mailboxFeaturesSettings"] = value;
			}
		}

		/// <summary>
		/// After the null and same-instance shortcuts, the decision rests on WinPropTree.IsEqual,
		/// which receives both elements.
		/// </summary>
		public bool Equals(ExchangePropertiesElement other)
		{
			if (other == null)
			{
				return false;
			}

			// самоотношение
			if (object.ReferenceEquals( this, other ))
			{
				return true;
			}

			if (WinPropTree.IsEqual(this, other))
			{
				return true;
			}

			return false;
		}

		public override bool Equals( object obj )
		{
			if (obj == null)
			{
				return false;
			}

			// самоотношение
			if (object.ReferenceEquals( this, obj ))
			{
				return true;
			}

			// Разные типы не сравниваем
			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return Equals( (ExchangePropertiesElement)obj );
		}

		/// <summary>
		/// Combines by XOR each property's value hash with the hash of its key, over every property
		/// yielded by BNode.EnumerateProps(WinPropTree.All). XOR ignores order, so the result does
		/// not depend on enumeration order. For example, value hash 5 with key hash 3 contributes
		/// 6, and a second pair 4 and 1 contributes 5, giving 6 ^ 5 = 3.
		/// </summary>
		public override int GetHashCode()
		{
			int propsValuesHash = 0;

			foreach ( var p in BNode.EnumerateProps( WinPropTree.All ) )
			{
				propsValuesHash ^=
					p.Get( this ).GetHashCode() ^
					p.Key.GetHashCode();
			}

			return propsValuesHash;
		}
	}
}
