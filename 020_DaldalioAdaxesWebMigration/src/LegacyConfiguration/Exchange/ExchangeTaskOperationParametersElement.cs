using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
	/// <summary>
	/// ExchangeManagement gui actions parameters configuration element.
	/// Stores parameters for Exchange management task operations.
	/// </summary>
	public class ExchangeTaskOperationParametersElement : OperationParametersBaseElement, IEquatable<ExchangeTaskOperationParametersElement>
	{
		#region public methods

		/// <summary>
		/// Indicates whether the current instance is equal to another.
		/// </summary>
		/// <param name="other">An ExchangeTaskOperationParametersElement to compare with this instance.</param>
		/// <returns>
		/// true if the current instance is equal to the other parameter; otherwise, false.
		/// </returns>
		public bool Equals(ExchangeTaskOperationParametersElement other)
		{
			// A null argument is never equal. The checks below run in a fixed order and return at
			// the first difference.
			if (other == null)
			{
				return false;
			}

			// Same instance short-cut. It also keeps a self-comparison from walking the child
			// elements.
			if (ReferenceEquals(this,other))
			{
				return true;
			}

			// The eight action flags are compared first. They are plain bools, so these are the
			// cheapest checks.
			if (!this.CreateMailbox.Equals(other.CreateMailbox))
			{
				return false;
			}

			if (!this.DeleteMailbox.Equals(other.DeleteMailbox))
			{
				return false;
			}

			if (!this.EstablishEmailAddress.Equals(other.EstablishEmailAddress))
			{
				return false;
			}

			if (!this.EstablishEmailAddressOnGroup.Equals(other.EstablishEmailAddressOnGroup))
			{
				return false;
			}

			if (!this.MoveMailbox.Equals(other.MoveMailbox))
			{
				return false;
			}

			if (!this.DeleteEmailAddresses.Equals(other.DeleteEmailAddresses))
			{
				return false;
			}

			if (!this.RemoveExchangeAttributes.Equals(other.RemoveExchangeAttributes))
			{
				return false;
			}

			if (!this.EditExchangeProperties.Equals(other.EditExchangeProperties))
			{
				return false;
			}

			// Null-aware comparison of a child element. When both are null they are equal. When
			// only this side is null they differ. When this side is set, the child's own Equals
			// decides, including when other's child is null.
			if (this.CreateMailboxProperties==null)
			{
				if (other.CreateMailboxProperties != null)
				{
					return false;
				}
			}
			else if (!this.CreateMailboxProperties.Equals(other.CreateMailboxProperties))
			{
				return false;
			}


			if (this.MoveMailboxProperties==null)
			{
				if (other.MoveMailboxProperties != null)
                    return false;
			}
			else if (!this.MoveMailboxProperties.Equals(other.MoveMailboxProperties))
			{
				return false;
			}

			if (this.ExchangeProperties==null)
			{
				if (other.ExchangeProperties != null)
					return false;
			}
			else if (!this.ExchangeProperties.Equals(other.ExchangeProperties))
			{
				return false;
			}

			return true;

		}
		/// <summary>
		/// Determines whether the specified System.Object is equal to the current System.Object.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current System.Object.</param>
		/// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this,obj))
			{
				return true;
			}

			// The object overload requires the exact same runtime type before it delegates to the
			// typed overload.
			if (obj.GetType()!=this.GetType())
			{
				return false;
			}

			if (Equals((ExchangeTaskOperationParametersElement)obj))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current System.Object.</returns>
		public override int GetHashCode()
		{
			// The eight flags are packed into the low 8 bits, with the first flag ending up
			// highest. For example, CreateMailbox alone is shifted seven times and gives 0x80,
			// EditExchangeProperties alone gives 0x01, and all true gives 0xFF.
			int hashCode = 0;

			if (this.CreateMailbox)
				hashCode |= 0x1;
			hashCode <<= 1;

			if (this.DeleteMailbox)
				hashCode |= 0x1;
			hashCode <<= 1;

			if (this.EstablishEmailAddress)
				hashCode |= 0x1;
		    hashCode <<= 1;

			if (this.EstablishEmailAddressOnGroup)
				hashCode |= 0x1;
            hashCode <<= 1;

			if (this.MoveMailbox)
				hashCode |= 0x1;
		    hashCode <<= 1;

			if (this.DeleteEmailAddresses)
				hashCode |= 0x1;
		    hashCode <<= 1;

			if (this.RemoveExchangeAttributes)
				hashCode |= 0x1;
		    hashCode <<= 1;

			// There is no shift after the last flag, so it stays in bit 0.
			if (this.EditExchangeProperties)
				hashCode |= 0x1;

			// Child hashes are XORed in only when the child exists. A null child adds nothing, in
			// line with Equals treating two nulls as equal. Equal instances hash alike only if
			// each child's GetHashCode agrees with its Equals.
			if (this.CreateMailboxProperties != null)
				hashCode = hashCode ^ this.CreateMailboxProperties.GetHashCode();

			if (this.MoveMailboxProperties != null)
				hashCode = hashCode ^ this.MoveMailboxProperties.GetHashCode();

			if (this.ExchangeProperties != null)
				hashCode = hashCode ^ this.ExchangeProperties.GetHashCode();

			return hashCode;
		}

        #endregion

		#region configuration properties
		/// <summary>
		/// Gets or sets a value indicating whether the CreateMailbox action is allowed. 
		/// This action creates a new mailbox for an existing Adaxes user.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.CreateMailbox".
		/// </remarks>
		[ConfigurationProperty("createMailbox", DefaultValue = true)]
		public bool CreateMailbox
		{
			// The attribute default is true, so an element with the attribute absent reads as
			// "allowed". The same applies to all eight action flags.
			get { return (bool)this["createMailbox"]; }
			set { this["createMailbox"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the DeleteMailbox action is allowed. 
		/// The action deletes a mailbox of an existing Adaxes user.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.DeleteMailbox".
		/// </remarks>
		[ConfigurationProperty("deleteMailbox", DefaultValue = true)]
		public bool DeleteMailbox
		{
			get { return (bool)this["deleteMailbox"]; }
			set { this["deleteMailbox"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the EstablishEmailAddress action is allowed. 
		/// The action establishes an email address for an existing Adaxes user having a mailbox.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.EstablishEmailAddress".
		/// </remarks>
		[ConfigurationProperty("establishEmailAddress", DefaultValue = true)]
		public bool EstablishEmailAddress
		{
			get { return (bool)this["establishEmailAddress"]; }
			set { this["establishEmailAddress"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the EstablishEmailAddressOnGroup action is allowed. 
		/// The action establishes an email address for an Adaxes group.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.EstablishEmailAddressOnGroup".
		/// </remarks>
		[ConfigurationProperty("establishEmailAddressOnGroup", DefaultValue = true)]
		public bool EstablishEmailAddressOnGroup
		{
			get { return (bool)this["establishEmailAddressOnGroup"]; }
			set { this["establishEmailAddressOnGroup"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the MoveMailbox action is allowed. 
		/// The action moves a mailbox attached to a user account to another mailbox database.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.MoveMailbox".
		/// </remarks>
		[ConfigurationProperty("moveMailbox", DefaultValue = true)]
		public bool MoveMailbox
		{
			get { return (bool)this["moveMailbox"]; }
			set { this["moveMailbox"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the DeleteEmailAddresses action is allowed. 
		/// The action deletes all email addresses for an Adaxes account.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.DeleteEmailAddresses".
		/// </remarks>
		[ConfigurationProperty("deleteEmailAddresses", DefaultValue = true)]
		public bool DeleteEmailAddresses
		{
			get { return (bool)this["deleteEmailAddresses"]; }
			set { this["deleteEmailAddresses"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the RemoveExchangeAttributes action is allowed. 
		/// The action removes all Exchange attributes from an Adaxes account.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.RemoveExchangeAttributes".
		/// </remarks>
		[ConfigurationProperty("removeExchangeAttributes", DefaultValue = true)]
		public bool RemoveExchangeAttributes
		{
			get { return (bool)this["removeExchangeAttributes"]; }
			set { this["removeExchangeAttributes"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the EditExchangeProperties action is allowed. 
		/// The action view/edit's Microsoft Exchange properties in the Properties dialog.
		/// </summary>
		/// <value>
		/// <c>true</c> if the action is allowed; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// Template path in configuration is "ExchangeManagement.Guis.Tasks.EditExchangeProperties".
		/// </remarks>
		[ConfigurationProperty("editExchangeProperties", DefaultValue = true)]
		public bool EditExchangeProperties
		{
			get { return (bool)this["editExchangeProperties"]; }
			set { this["editExchangeProperties"] = value; }
		}

		/// <summary>
		/// Gets or sets Microsoft Exchange properties to be shown in the Properties dialog.
		/// </summary>
		/// <value>The winproptree configured for Microsoft Exchange properties.</value>
		/// <remarks>
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.EditExchangeProperties.ExchangeProperties".
		/// </remarks>
		[ConfigurationProperty("exchangeProperties")]
		public ExchangePropertiesElement ExchangeProperties
		{
			get { return (ExchangePropertiesElement)this["exchangeProperties"]; }
			set { this["exchangeProperties"] = value; }
		}

		/// <summary>
		/// Gets or sets CreateMailboxParameters.
		/// </summary>
		/// <value>CreateMailboxParameters element value.</value>
		/// <remarks>
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.CreateMailbox.createMailboxProperties".
		/// </remarks>
		[ConfigurationProperty("createMailboxProperties")]
		public CreateMailboxParametersElement CreateMailboxProperties
		{
			get { return (CreateMailboxParametersElement)this["createMailboxProperties"]; }
			set { this["createMailboxProperties"] = value; } 
		}

		/// <summary>
		/// Gets or sets MoveMailboxParameters.
		/// </summary>
		/// <value>MoveMailboxParameters element value.</value>
		/// <remarks>
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.MoveMailbox.moveMailboxProperties".
		/// </remarks>
		[ConfigurationProperty("moveMailboxProperties")]
		public MoveMailboxParametersElement MoveMailboxProperties
		{
			get { return (MoveMailboxParametersElement)this["moveMailboxProperties"]; }
			set { this["moveMailboxProperties"] = value; }
		}

		#endregion configuration properties

		#region OperationParametersBaseElement methods
		/// <summary>
		/// Creates deep copy of the element.
		/// </summary>
		/// <returns>Deep copy of the element.</returns>
		public override object GetDeepCopy()
		{
			// Starts from a fresh default instance and overwrites it through CopyTo. Anything
			// CopyTo does not assign keeps its default value.
			var copy = (ExchangeTaskOperationParametersElement)GetDefault();
			CopyTo(copy);
			return copy;
		}

		/// <summary>
		/// Gets whether all element properties are default.
		/// </summary>
		/// <returns><c>true</c> if all element properties are default; otherwise, <c>false</c>.</returns>
		public override bool IsDefault()
		{
			// "Default" here means Equals to a new instance across the compared members. It does
			// not mean the attributes were absent from the configuration.
			var def = (ExchangeTaskOperationParametersElement)GetDefault();
			if (Equals(def))
				return true;
			return false;
		}

		/// <summary>
		/// Creates default instance of the element.
		/// </summary>
		/// <returns>Instance with all properties default</returns>
		/// <remarks>
		/// Actually, the method does not guarantee that all properties of the returned
		/// instance are default (not set). It guarantees that the behaviour of element
		/// instances as if all its properties are default will not be changed under
		/// different versions.
		/// </remarks>
		public override object GetDefault()
		{
			// A plain new instance. Its defaults come from the DefaultValue settings on the
			// configuration properties.
			return new ExchangeTaskOperationParametersElement();
		}

		/// <summary>
		/// The destination must be an ExchangeTaskOperationParametersElement, or the cast throws
		/// InvalidCastException. A null destination passes the cast and fails at the first
		/// assignment.
		/// </summary>
		public override void CopyTo(object destination)
		{
			var target = (ExchangeTaskOperationParametersElement)destination;
			target.CreateMailbox = CreateMailbox;
			target.DeleteEmailAddresses = DeleteEmailAddresses;
			target.MoveMailbox = MoveMailbox;
			target.DeleteMailbox = DeleteMailbox;
			target.EditExchangeProperties = EditExchangeProperties;
			target.EstablishEmailAddress = EstablishEmailAddress;
			target.EstablishEmailAddressOnGroup = EstablishEmailAddressOnGroup;
			target.RemoveExchangeAttributes = RemoveExchangeAttributes;

			// The target gets a new child only when the source has one. When the source child is
			// null, the target's child is left as it was.
			if (CreateMailboxProperties != null)
			{
				if (target.CreateMailboxProperties == null)
				{
					target.CreateMailboxProperties = new CreateMailboxParametersElement();
				}
			}
			// Re-checks the target after the possible creation above, so CopyTo always receives an
			// existing instance.
			if (CreateMailboxProperties != null && target.CreateMailboxProperties != null)
			{
				CreateMailboxProperties.CopyTo(target.CreateMailboxProperties);
			}
			if (MoveMailboxProperties != null)
			{
				if (target.MoveMailboxProperties == null)
				{
					target.MoveMailboxProperties = new MoveMailboxParametersElement();
				}
			}
			if (MoveMailboxProperties != null && target.MoveMailboxProperties != null)
			{
				MoveMailboxProperties.CopyTo(target.MoveMailboxProperties);
			}
			if (ExchangeProperties != null)
			{
				if (target.ExchangeProperties == null)
				{
					target.ExchangeProperties = new ExchangePropertiesElement();
				}
			}
			if (ExchangeProperties != null && target.ExchangeProperties != null)
			{
				// The Exchange property tree is copied with WinPropTree.Copy into the target's
				// existing instance, not by a CopyTo on the element.
				WinPropTree.Copy(ExchangeProperties, target.ExchangeProperties);
            }
		}
        #endregion OperationParametersBaseElement methods
    }
}
