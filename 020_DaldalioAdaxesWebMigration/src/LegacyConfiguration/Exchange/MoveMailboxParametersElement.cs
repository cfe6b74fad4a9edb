using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home.Base;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
	/// <summary>
	/// ExchangeTaskOperationParameters move mailbox configuration element.
	/// Stores MoveMailbox action settings.
	/// </summary>
	public class MoveMailboxParametersElement : ConfigurationElement, IEquatable<MoveMailboxParametersElement>
	{
		#region property names
		/// <summary>
		/// These names are shared by the ConfigurationProperty attributes and the indexer calls,
		/// keeping the two in step.
		/// </summary>
		private const string ModeElementName = "mode";
		private const string TargetDBElementName = "targetDB";
		private const string ArchiveDBElementName = "archiveDB";
		private const string BadItemLimitElementName = "badItemLimit";
		private const string LargeItemLimitElementName = "largeItemLimit";
		#endregion

		#region public methods
		/// <summary>
		/// Indicates whether the current instance is equal to another.
		/// </summary>
		/// <param name="other">An MoveMailboxParametersElement to compare with this instance.</param>
		/// <returns>
		/// true if the current instance is equal to the other parameter; otherwise, false.
		/// </returns>
		public bool Equals(MoveMailboxParametersElement other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this,other))
			{
                return true;
			}

			//Mode
			if (Mode.Value != other.Mode.Value)
			{
				return false;
			}
			// Each sub-element is compared through both its value and its HideFromUI flag.
			if (Mode.HideFromUI != other.Mode.HideFromUI)
			{
				return false;
			}

			//TargetDB
			if (TargetDB.HideFromUI != other.TargetDB.HideFromUI)
			{
				return false;
			}
			if (TargetDB.SelectOption != other.TargetDB.SelectOption)
			{
				return false;
			}
			// The Id counts only when SelectOption is Specified. The line above already made both
			// options equal, so testing this side's option is enough. With any other option,
			// differing Ids do not affect equality.
			if (StorageSelectOption.Specified == TargetDB.SelectOption && TargetDB.Id != other.TargetDB.Id)
			{
				return false;
			}

			//ArchiveDB
			if (ArchiveDB.HideFromUI != other.ArchiveDB.HideFromUI)
			{
				return false;
			}
			if (ArchiveDB.SelectOption != other.ArchiveDB.SelectOption)
			{
				return false;
			}
			// The same Specified-only Id rule applies to the archive database.
			if (StorageSelectOption.Specified == ArchiveDB.SelectOption && ArchiveDB.Id != other.ArchiveDB.Id)
			{
			    return false;
			}

			//BadItemLimit
			if (BadItemLimit.Value != other.BadItemLimit.Value)
			{
				return false;
			}
			if (BadItemLimit.HideFromUI != other.BadItemLimit.HideFromUI)
			{
				return false;
			}

			//LargeItemLimit
			if (LargeItemLimit.Value != other.LargeItemLimit.Value)
			{
				return false;
			}
			if (LargeItemLimit.HideFromUI != other.LargeItemLimit.HideFromUI)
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

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType()!=this.GetType())
			{
				return false;
			}

			return this.Equals((MoveMailboxParametersElement)obj);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current System.Object.</returns>
		public override int GetHashCode()
		{
			// XOR of every member that Equals compares unconditionally.
			int hashCode =
				Mode.Value.GetHashCode() ^
				Mode.HideFromUI.GetHashCode() ^
				TargetDB.HideFromUI.GetHashCode() ^
				TargetDB.SelectOption.GetHashCode() ^
				ArchiveDB.HideFromUI.GetHashCode() ^
				ArchiveDB.SelectOption.GetHashCode() ^
				BadItemLimit.Value.GetHashCode() ^
				BadItemLimit.HideFromUI.GetHashCode() ^
				LargeItemLimit.Value.GetHashCode() ^
				LargeItemLimit.HideFromUI.GetHashCode();

			// Ids are mixed in under the same Specified condition Equals uses, so equal elements
			// produce equal hashes.
			if (StorageSelectOption.Specified == TargetDB.SelectOption)
			{
				hashCode ^= TargetDB.Id.GetHashCode();
			}
			if (StorageSelectOption.Specified == ArchiveDB.SelectOption)
			{
				hashCode ^= ArchiveDB.Id.GetHashCode();
			}

			return hashCode;
		}
        #endregion

		#region configuration properties
		/// <summary>
		/// Gets or sets MoveMailbox action settings.
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.MoveMailbox.moveMailboxProperties.mode".
		/// </summary>
		/// <value>MoveMailbox action mode.</value>
		[ConfigurationProperty(ModeElementName, IsRequired = false)]
		public HideFromUIElement<MoveMailboxMode> Mode
		{
			get { return (HideFromUIElement<MoveMailboxMode>)this[ModeElementName]; }
			set { this[ModeElementName] = value; } 
		}

		/// <summary>
		/// Gets or sets MoveMailbox action primary database settings.
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.MoveMailbox.moveMailboxProperties.targetDB".
		/// </summary>
		/// <value>MoveMailbox action primary database.</value>
		[ConfigurationProperty(TargetDBElementName, IsRequired = false)]
		public MailboxDBElement TargetDB
		{
			// Uses "as", so a stored value of another type reads as null instead of throwing.
			get { return this[TargetDBElementName] as MailboxDBElement; }
			set { this[TargetDBElementName] = value; }
		}

		/// <summary>
		/// Gets or sets MoveMailbox action archive database settings.
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.MoveMailbox.moveMailboxProperties.archiveDB".
		/// </summary>
		/// <value>MoveMailbox action archive database.</value>
		[ConfigurationProperty(ArchiveDBElementName, IsRequired = false)]
		public MailboxDBElement ArchiveDB
		{
			get { return this[ArchiveDBElementName] as MailboxDBElement; }
			set { this[ArchiveDBElementName] = value; }
		}

		/// <summary>
		/// Gets or sets MoveMailbox action bad item limit settings.
		/// The maximum number of bad items to skip before an error is returned.
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.MoveMailbox.moveMailboxProperties.badItemLimit".
		/// </summary>
		/// <value>A Int32 value indicating bad item limit value.</value>
		[ConfigurationProperty(BadItemLimitElementName, IsRequired=false)]
		public HideFromUIElement<int> BadItemLimit
		{
			get { return (HideFromUIElement<int>)this[BadItemLimitElementName]; }
			set { this[BadItemLimitElementName] = value; }
		}

		/// <summary>
		/// Gets or sets MoveMailbox action large item limit settings.
		/// The maximum number of large items to skip before an error is returned.
		/// Path in configuration is "ExchangeManagement.Guis.Tasks.MoveMailbox.moveMailboxProperties.largeItemLimit".
		/// </summary>
		/// <value>A Int32 value indicating large item limit value.</value>
		[ConfigurationProperty(LargeItemLimitElementName, IsRequired = false)]
		public HideFromUIElement<int> LargeItemLimit
		{
			get { return (HideFromUIElement<int>)this[LargeItemLimitElementName]; }
			set { this[LargeItemLimitElementName] = value; }
		}

		#endregion configuration properties

		/// <summary>
		/// Indicates whether all UI elements as hidden.
		/// </summary>
		public bool IsAllUIElementsAreHidden
		{
			// True only when Mode is hidden and each database is either hidden itself or ruled out
			// by the hidden mode. For example, Mode hidden with ArchiveOnly, TargetDB visible and
			// ArchiveDB hidden gives true. The item limits are not considered.
			get
			{
				if (!Mode.HideFromUI)
				{
					return false;
				}
				if (!TargetDB.HideFromUI &&
				    !(Mode.HideFromUI && (Mode.Value == MoveMailboxMode.ArchiveOnly)))
				{
					return false;
				}
				if (!ArchiveDB.HideFromUI &&
				    !(Mode.HideFromUI && (Mode.Value == MoveMailboxMode.PrimaryOnly)))
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Copies object instance data to another.
		/// </summary>
		/// <param name="dst">Destination object instance.</param>
		public void CopyTo(MoveMailboxParametersElement dst)
		{
			// A null destination throws ArgumentNullException. The destination's sub-elements must
			// already exist, because values are written into them and the elements themselves are
			// not replaced.
			if (dst == null)
			{
				throw new ArgumentNullException("dst");
			}

			dst.Mode.Value = Mode.Value;
			dst.Mode.HideFromUI = Mode.HideFromUI;

			// The Id is copied whatever the SelectOption, even though Equals ignores it unless the
			// option is Specified.
			dst.TargetDB.Id = TargetDB.Id;
			dst.TargetDB.SelectOption = TargetDB.SelectOption;
			dst.TargetDB.HideFromUI = TargetDB.HideFromUI;

			dst.ArchiveDB.Id = ArchiveDB.Id;
			dst.ArchiveDB.SelectOption = ArchiveDB.SelectOption;
			dst.ArchiveDB.HideFromUI = ArchiveDB.HideFromUI;
			                         
			dst.BadItemLimit.Value = BadItemLimit.Value;
			dst.BadItemLimit.HideFromUI = BadItemLimit.HideFromUI;

			dst.LargeItemLimit.Value = LargeItemLimit.Value;
			dst.LargeItemLimit.HideFromUI = LargeItemLimit.HideFromUI;
		}
	}
}
