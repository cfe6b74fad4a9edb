using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Wrapper for ADM_ACTIONNAMEFORMAT_ENUM enumeration.
	/// Simplifies access to action name format information.
	/// </summary>
	internal struct ActionNameFormatWrapper
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of ActionNameFormatWrapper structure.
		/// </summary>
		/// <param name="format">The action name format.</param>
		public ActionNameFormatWrapper(ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			this.format = format;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Overrides Object.Equals method.
		/// </summary>
		/// <param name="obj">The object to compare this object to.</param>
		/// <returns>
		/// True if this instance equals the specified object,
		/// otherwise false.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			// Exact type check, so a boxed wrapper compares equal only to another boxed wrapper
			// with the same format.
			if (obj.GetType() != typeof(ActionNameFormatWrapper))
			{
				return false;
			}

			return Equals((ActionNameFormatWrapper) obj);
		}

		public override int GetHashCode()
		{
			// Consistent with Equals, which compares only the wrapped format.
			return format.GetHashCode();
		}

		public static bool operator ==(ActionNameFormatWrapper x,
			ActionNameFormatWrapper y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(ActionNameFormatWrapper x,
			ActionNameFormatWrapper y)
		{
			return !(x == y);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the action name format.
		/// </summary>
		public ADM_ACTIONNAMEFORMAT_ENUM Format
		{
			get { return format; }
		}

		/// <summary>
		/// Gets if this instance represents specific format.
		/// </summary>
		public bool IsSpecific
		{
			// Bit flag tests; IsSpecific and IsGeneral are exact opposites, as are IsContinuous
			// and IsPresent, so every format is one of each pair.
			get { return (format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SPECIFIC) ==
				ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SPECIFIC; }
		}

		/// <summary>
		/// Gets if this instance represents general format.
		/// </summary>
		public bool IsGeneral
		{
			get { return (format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SPECIFIC) !=
				ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SPECIFIC; }
		}

		/// <summary>
		/// Gets if this instance represents present form.
		/// </summary>
		public bool IsPresent
		{
			get
			{
				return (format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CONTINUOUS) !=
					ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CONTINUOUS;
			}
		}

		/// <summary>
		/// Gets if this instance represents continuous form.
		/// </summary>
		public bool IsContinuous
		{
			get
			{
				return (format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CONTINUOUS) ==
					ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CONTINUOUS;
			}
		}

		/// <summary>
		/// Gets if this instance represents capitalized form.
		/// </summary>
		public bool IsCapitalized
		{
			get
			{
				return (format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CAPITALIZED) ==
					ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_CAPITALIZED;
			}
		}

		/// <summary>
		/// Gets if this instance indicates that specific info is included into additional data
		/// information for GetOperationName,
		/// </summary>
		public bool IsSpecificInfoInAdditionalData
		{
			get
			{
				// True whenever the recycle-bin flag is set, regardless of the other bits.
				return (format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_FOR_RECYCLE_BIN) ==
					ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_FOR_RECYCLE_BIN;
			}
		}

		/// <summary>
		/// Gets if this instance represents specific continuous capitalized form.
		/// </summary>
		public bool IsContinuousSpecificCapitalized
		{
			get { return IsContinuous && IsSpecific && IsCapitalized; }
		}

		/// <summary>
		/// Gets if this instance represents specific continuous form.
		/// </summary>
		public bool IsContinuousSpecific
		{
			get { return IsContinuous && IsSpecific; }
		}

		/// <summary>
		/// Gets if this instance represents specific present capitalized form.
		/// </summary>
		public bool IsPresentSpecificCapitalized
		{
			get { return IsPresent && IsSpecific && IsCapitalized; }
		}

		/// <summary>
		/// Gets if this instance represents specific present form.
		/// </summary>
		public bool IsPresentSpecific
		{
			get { return IsPresent && IsSpecific; }
		}

		/// <summary>
		/// Gets if this instance represents general continuous capitalized form.
		/// </summary>
		public bool IsContinuousGeneralCapitalized
		{
			get { return IsContinuous && IsGeneral && IsCapitalized; }
		}

		/// <summary>
		/// Gets if this instance represents general continuous form.
		/// </summary>
		public bool IsContinuousGeneral
		{
			get { return IsContinuous && IsGeneral; }
		}

		/// <summary>
		/// Gets if this instance represents general present capitalized form.
		/// </summary>
		public bool IsPresentGeneralCapitalized
		{
			get { return IsPresent && IsGeneral && IsCapitalized; }
		}

		/// <summary>
		/// Gets if this instance represents general present form.
		/// </summary>
		public bool IsPresentGeneral
		{
			get { return IsPresent && IsGeneral; }
		}

		/// <summary>
		/// Gets if this instance represents continuous capitalized form.
		/// </summary>
		public bool IsContinuousCapitalized
		{
			get { return IsContinuous && IsCapitalized; }
		}

		/// <summary>
		/// Gets if this instance represents present capitalized form.
		/// </summary>
		public bool IsPresentCapitalized
		{
			get { return IsPresent && IsCapitalized; }
		}
		#endregion

		#region Other

		/// <summary>
		/// Converts the action name format to an equivalent general format.
		/// </summary>
		/// <returns>An equivalent action name format general format.</returns>
		public ADM_ACTIONNAMEFORMAT_ENUM ConvertToGeneralFormat()
		{
			// Removes only the specific bit, keeping continuous, capitalized and any other flags;
			// an already general format is returned unchanged.
			if ((format & ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SPECIFIC) ==
				ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SPECIFIC)
			{
				// Remove specific flag
				return format & ~ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_SPECIFIC;
			}

			return format;
		}

		/// <summary>
		/// Determines whether the specified instance of
		/// <see cref="ActionNameFormatWrapper"/> is equal to another specified instance.
		/// </summary>
		/// <param name="otherWrapper">The action name format to compare to this object.</param>
		/// <returns>
		/// True if this object has the same value as the otherWrapper parameter,
		/// otherwise false.
		/// </returns>
		public bool Equals(ActionNameFormatWrapper otherWrapper)
		{
			return format == otherWrapper.format;
		}
		#endregion

		#region Member variables

		/// <summary>
		/// The wrapped action name format.
		/// </summary>
		private ADM_ACTIONNAMEFORMAT_ENUM format;
		#endregion
	}
}
