/*
 * Holds the options for moving a mailbox: the move mode, the target mailbox and archive database
 * ids, and the bad and large item limits, each with its own Hidden flag. Everything is stored as
 * XML attributes: the mode as an integer through MoveMailboxModeInternal and the database ids as
 * strings. ToDto pairs each value with its Hidden flag and parses the ids into nullable GUIDs.
 * FromDto writes back only the fields the DTO supplies.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
	public class MoveExchangeMailboxSettings
	{
		private MoveMailboxMode moveMailboxMode;
		private bool moveMailboxModeHidden;

		private string targetMailboxDbId;
		private bool targetMailboxDbHidden;

		private string targetArchiveDbId;
		private bool targetArchiveDbHidden;
						
		/// <summary>
		/// The limits are plain integers with no range check here, so whatever is set is stored and
		/// passed to the DTO unchanged.
		/// </summary>
		private int badItemLimit;
		private bool badItemLimitHidden;

		private int largeItemLimit;
		private bool largeItemLimitHidden;

		[XmlIgnore]
		public MoveMailboxMode MoveMailboxMode
		{
			get
			{
				return moveMailboxMode;
			}
			set
			{
				moveMailboxMode = value;
			}
		}

		[XmlAttribute("moveMailboxModeHidden")]
		public bool MoveMailboxModeHidden
		{
			get { return moveMailboxModeHidden; }
			set { moveMailboxModeHidden = value; }
		}

		[XmlAttribute("targetMailboxDBId")]
		public string TargetMailboxDbId
		{
			get
			{
				return targetMailboxDbId;
			}
			set
			{
				targetMailboxDbId = value;
			}
		}

		[XmlAttribute("targetMailboxDBHidden")]
		public bool TargetMailboxDbHidden
		{
			get { return targetMailboxDbHidden; }
			set { targetMailboxDbHidden = value; }
		}

		[XmlAttribute("targetArchiveDBId")]
		public string TargetArchiveDbId
		{
			get
			{
				return targetArchiveDbId;
			}
			set
			{
				targetArchiveDbId = value;
			}
		}

		[XmlAttribute("targetArchiveDBHidden")]
		public bool TargetArchiveDbHidden
		{
			get { return targetArchiveDbHidden; }
			set { targetArchiveDbHidden = value; }
		}

		[XmlAttribute("badItemLimit")]
		public int BadItemLimit
		{
			get
			{
				return badItemLimit;
			}
			set
			{
				badItemLimit = value;
			}
		}

		[XmlAttribute("badItemLimitHidden")]
		public bool BadItemLimitHidden
		{
			get { return badItemLimitHidden; }
			set { badItemLimitHidden = value; }
		}

		[XmlAttribute("largeItemLimit")]
		public int LargeItemLimit
		{
			get
			{
				return largeItemLimit;
			}
			set
			{
				largeItemLimit = value;
			}
		}

		[XmlAttribute("largeItemLimitHidden")]
		public bool LargeItemLimitHidden
		{
			get { return largeItemLimitHidden; }
			set { largeItemLimitHidden = value; }
		}

		#region Internal serialization properties

		[XmlAttribute("moveMailboxMode")]
		public int MoveMailboxModeInternal
		{
			get
			{
				return (int)moveMailboxMode;
			}
			set
			{
				// Any integer is cast as it is, so an attribute value with no named member
				// survives a load and save unchanged.
				moveMailboxMode = (MoveMailboxMode)value;
			}
		}

		#endregion // Internal serialization properties

		public MoveExchangeMailboxSettingsDto ToDto()
		{
			// An id that is null, empty or not a GUID gives a null Value rather than an exception,
			// because Guid.TryParse just returns false. For example, a stored archive id of "abc"
			// yields TargetArchiveDb.Value == null, and its Hidden flag is still copied.
			Guid? targetArchiveDb = null;
			if (Guid.TryParse(TargetArchiveDbId, out Guid archiveDbId))
			{
				targetArchiveDb = archiveDbId;
			}
			Guid? targetMailboxDb = null;
			if (Guid.TryParse(TargetMailboxDbId, out Guid mailboxDbId))
			{
				targetMailboxDb = mailboxDbId;
			}

			return new MoveExchangeMailboxSettingsDto()
			{
				MoveMailboxMode = new FieldOptionsBaseDto<MoveMailboxMode>()
				{
					Value = MoveMailboxMode,
					Hidden = MoveMailboxModeHidden
				},

				TargetArchiveDb = new FieldOptionsBaseDto<Guid?>()
				{
					Value = targetArchiveDb,
					Hidden = TargetArchiveDbHidden
				},

				TargetMailboxDb = new FieldOptionsBaseDto<Guid?>()
				{
					Value = targetMailboxDb,
					Hidden = TargetMailboxDbHidden
				},

				BadItemLimit = new FieldOptionsBaseDto<int>()
				{
					Value = BadItemLimit,
					Hidden = BadItemLimitHidden
				},

				LargeItemLimit = new FieldOptionsBaseDto<int>()
				{
					Value = LargeItemLimit,
					Hidden = LargeItemLimitHidden
				}
			};
		}

		/// <summary>
		/// Every DTO field is optional. A null field leaves both the value and its Hidden flag
		/// unchanged. Within a present field, the value is always applied, but a null Hidden keeps
		/// the current flag. For example, a DTO carrying only BadItemLimit { Value = 10, Hidden =
		/// null } sets BadItemLimit to 10 and touches nothing else.
		/// </summary>
		public void FromDto(MoveExchangeMailboxSettingsDto dto)
		{
			if (dto.MoveMailboxMode != null)
			{
				MoveMailboxMode = dto.MoveMailboxMode.Value;
				if (dto.MoveMailboxMode.Hidden != null)
				{
					MoveMailboxModeHidden = dto.MoveMailboxMode.Hidden.Value;
				}
			}
			
			if (dto.TargetMailboxDb != null)
			{
				// The DTO holds the id as a nullable GUID, and
				// ExchangePropertiesSettingsDto.IdToString turns it into the stored string that
				// ToDto later parses back with Guid.TryParse.
				TargetMailboxDbId = ExchangePropertiesSettingsDto.IdToString(dto.TargetMailboxDb.Value);
				if (dto.TargetMailboxDb.Hidden != null)
				{
					TargetMailboxDbHidden = dto.TargetMailboxDb.Hidden.Value;
				}
			}

			if (dto.TargetArchiveDb != null)
			{
				TargetArchiveDbId = ExchangePropertiesSettingsDto.IdToString(dto.TargetArchiveDb.Value);
				if (dto.TargetArchiveDb.Hidden != null)
				{
					TargetArchiveDbHidden = dto.TargetArchiveDb.Hidden.Value;
				}
			}

			if (dto.BadItemLimit != null)
			{
				BadItemLimit = dto.BadItemLimit.Value;
				if (dto.BadItemLimit.Hidden != null)
				{
					BadItemLimitHidden = dto.BadItemLimit.Hidden.Value;
				}
			}

			if (dto.LargeItemLimit != null)
			{
				LargeItemLimit = dto.LargeItemLimit.Value;
				if (dto.LargeItemLimit.Hidden != null)
				{
					LargeItemLimitHidden = dto.LargeItemLimit.Hidden.Value;
				}
			}
		}
	}
}
