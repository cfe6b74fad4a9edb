using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Controls presentation of an IComputerCreator user control.
	/// </summary>
	public class ComputerCreatorPresenter : DirectoryObjectCreatorPresenter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ComputerCreatorPresenter"/> class.
		/// </summary>
		/// <param name="view">An <see cref="IComputerCreator"/> instance.</param>
		public ComputerCreatorPresenter(IComputerCreator view)
			: base(view)
		{
		}

		/// <summary>
		/// Saves changes to the target directory object.
		/// </summary>
		/// <param name="modifications">A collection of property modifications.</param>
		/// <returns>Operation result.</returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Catch COMException, display it as an operation result")]
		protected override Common.OperationResult Save(IDictionary<string, PropertyModification> modifications)
		{
			if (modifications == null)
			{
				throw new ArgumentNullException("modifications");
			}

			IComputerCreator view = (IComputerCreator)View;

			// For a pre-Windows 2000 computer, the initial password is the lowercased cn. For
			// example, "PC01" gives "pc01".
			if (view.IsPreWindows2000ComputerChecked && modifications.ContainsKey("cn"))
			{
				object[] cnArray = modifications["cn"].Values;
				if (cnArray != null && cnArray.Length > 0)
				{
					string name = (string)cnArray[0];
					name = name.ToLowerInvariant();
					modifications["unicodePwd"] = new PropertyModification("unicodePwd", AdsiConvert.ConvertPasswordToUnicodePwd(name));
				}
			}

			// The flags are ensured after the password step and before the base creates the
			// object.
			EnsureUserAccountControlComputerFlagsSet(modifications);

			return base.Save(modifications);
		}

		/// <summary>
		/// Makes sure that at least one of UF_WORKSTATION_TRUST_ACCOUNT (4096) or UF_SERVER_TRUST_ACCOUNT (8192) flags
		/// is set in userAccountControl attribute before the computer is created.
		/// Otherwise, Win2003 creates a user account instead of computer account.
		/// </summary>
		private static void EnsureUserAccountControlComputerFlagsSet(IDictionary<string, PropertyModification> modifications)
		{
			int userAccountControlValue;
			int? userAccountControlMask;

			if (modifications.ContainsKey("userAccountControl"))
			{
				PropertyModification modification = modifications["userAccountControl"];
				object[] values = modification.Values;
				// An empty or non-integer value is left unchanged instead of being replaced.
				if (values == null || values.Length == 0)
				{
					return;
				}
				try
				{
					userAccountControlValue = (Int32)values[0];
				}
				catch (InvalidCastException)
				{
					return;
				}
				userAccountControlMask = modification.Mask;
			}
			else
			{
				// A mask of 0 has a value, so the new entry is written with a mask of exactly the
				// two added flags.
				userAccountControlValue = 0;
				userAccountControlMask = 0;
			}
			if (IsAnyComputerFlagSet(userAccountControlValue, userAccountControlMask))
			{
				return;
			}

			// Adds the workstation-trust and password-not-required flags only when neither trust
			// flag is already set. Other bits in the value are preserved.
			userAccountControlValue |= (int)(Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT | Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD);
			// The added flags are merged into an existing mask so that they are applied. A null
			// mask means the whole value is written.
			if (userAccountControlMask.HasValue)
			{
				modifications["userAccountControl"] = new PropertyModification("userAccountControl", userAccountControlValue,
					userAccountControlMask.Value | (int)(Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT | Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD));
			}
			else
			{
				modifications["userAccountControl"] = new PropertyModification("userAccountControl", userAccountControlValue);
			}
		}
		private static bool IsAnyComputerFlagSet(int userAccountControlValue, int? userAccountControlMask)
		{
			// A flag counts only when the mask covers it; a null mask covers every bit. For
			// example, with mask 0 neither flag counts, even if the value includes 4096.
			if (!userAccountControlMask.HasValue || (userAccountControlMask.Value & (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != 0)
			{
				if ((userAccountControlValue & (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != 0)
				{
					return true;
				}
			}
			if (!userAccountControlMask.HasValue || (userAccountControlMask.Value & (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
			{
				if ((userAccountControlValue & (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
