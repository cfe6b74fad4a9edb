using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// Password operations for the web API. The ForNewUser variants take a DN key because no
    /// directory object exists yet for the new user; only its DN is known. Requirement methods
    /// return an empty array when no requirements apply, never to signal an error. The generate
    /// methods throw AdaxesException on password configuration errors, so callers must handle that
    /// instead of expecting null.
    /// </summary>
    public interface IPasswordOps
    {
        /// <summary>
        /// Gets list of the password requirements to change the password by the user.
        /// Password requirements might be grouped by different policy categories.
        /// Empty list means that no password requirements are applied.
        /// </summary>
        PasswordRequirementDto[] GetChangePasswordRequirements(IDirectoryObject user);

        /// <summary>
        /// Gets list of the password requirements to reset (set) the password by an administrator.
        /// Password requirements might be grouped by different policy categories.
        /// Empty list means that no password requirements are applied.
        /// </summary>
        PasswordRequirementDto[] GetResetPasswordRequirements(IDirectoryObject user);

        /// <summary>
        /// Gets list of the password requirements to reset (set) the password by an administrator.
        /// Password requirements might be grouped by different policy categories.
        /// Empty list means that no password requirements are applied.
        /// </summary>
        PasswordRequirementDto[] GetResetPasswordRequirementsForNewUser(DNDirectoryObjectKey newUserKey);

        /// <summary>
        /// Generates a new password according to generation policies for the specified user.
        /// </summary>
        /// <exception cref="AdaxesException">Throws in case of the password configuration exception.</exception>
        string GeneratePassword(IDirectoryObject user);

        /// <summary>
        /// Generates a new password according to generation policies to be used for a new user with the specified DN.
        /// </summary>
        /// <exception cref="AdaxesException">Throws in case of the password configuration exception.</exception>
        string GeneratePasswordForNewUser(DNDirectoryObjectKey newUserKey);

        /// <exception cref="Adaxes.Exceptions.AdaxesException"></exception>
        /// <exception cref="Adaxes.Interop.AdaxesCoreException"></exception>
        /// <exception cref="Adaxes.ComponentModel.AdaxesDomainException"></exception>
        [System.Obsolete("Use SpellOut")]
        ISpellOutMap GetSpellOutMap();

        /// <summary>
        /// Spells out the password using the phonetic alphabet.
        /// </summary>
        /// <returns>
        /// Returns the list of items, each containing the portion of the spelled out password
        /// along with the corresponding portion of the actual password.
        /// </returns>
        PasswordSpellOutItemDto[] SpellOut(string password);
    }
}
