/*
 * Adapts a password-operations object to the web layer's password interface. Directory objects
 * passed in are unwrapped to their underlying adaptee. The adaptee supplies password policy info,
 * generated passwords and spell-out maps, and a factory turns the policy info into requirement
 * DTOs. SpellOut builds a new map on each call and pairs each character with its word.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

[ServiceRegistration(typeof(IPasswordOps))]
public class PasswordUtils : BaseAdmTopAdapter<IAdmPasswordOps>, IPasswordOps
{
	public PasswordUtils(
		IAdmTop adaptee,
		AdmTopAdapterContext context
	) : base(adaptee, context) { }

	public PasswordRequirementDto[] GetChangePasswordRequirements(IDirectoryObject user)
	{
		ExceptionHelper.ThrowIfNull(user, nameof(user));

		// The cast requires every IDirectoryObject passed here to also implement
		// IRawAdapteeProvider<IAdmTop>; any other implementation fails with InvalidCastException.
		var obj = ((IRawAdapteeProvider<IAdmTop>)user).Adaptee;

		return PasswordRequirementsFactory.CreateForChangePassword(
			Adaptee.GetPasswordPolicyInfoForUser(obj),
			obj
		);
	}

	public PasswordRequirementDto[] GetResetPasswordRequirements(IDirectoryObject user)
	{
		ExceptionHelper.ThrowIfNull(user, nameof(user));

		var obj = ((IRawAdapteeProvider<IAdmTop>)user).Adaptee;

		return PasswordRequirementsFactory.CreateForResetPassword(
			Adaptee.GetPasswordPolicyInfoForUser(obj),
			obj
		);
	}

	public PasswordRequirementDto[] GetResetPasswordRequirementsForNewUser(DNDirectoryObjectKey newUserId)
	{
		ExceptionHelper.ThrowIfNull(newUserId, nameof(newUserId));

		// No object exists yet, so the policy is looked up by the new user's ADS path and the
		// factory receives null instead of an object.
		return PasswordRequirementsFactory.CreateForResetPassword(
			Adaptee.GetPasswordPolicyInfoForNewUser(newUserId.ToAdsPath().ToString(), null),
			null
		);
	}

	public string GeneratePassword(IDirectoryObject user)
	{
		// A null user is passed on as null rather than rejected, unlike the requirement methods
		// above.
		return Adaptee.GeneratePassword(
			user == null
				? null
				: (IADs)((IRawAdapteeProvider<IAdmTop>)user).Adaptee
		);
	}

	public string GeneratePasswordForNewUser(DNDirectoryObjectKey newUserKey)
	{
		return Adaptee.GeneratePasswordForNewUser(
			newUserKey == null
				? null
				: newUserKey.ToAdsPath().ToString()
		);
	}

	public ISpellOutMap GetSpellOutMap()
	{
		return (ISpellOutMap)Adaptee.CreatePasswordSpellOutMap();
	}

	public PasswordSpellOutItemDto[] SpellOut(string password)
	{
		ExceptionHelper.ThrowIfNull(password, nameof(password));

		var spellOutMap = (ISpellOutMap)Adaptee.CreatePasswordSpellOutMap();

		// There is one item per UTF-16 char, in order. For example, "ab1" gives three items, and a
		// character outside the basic plane gives two items.
		var spellOutItems = new PasswordSpellOutItemDto[password.Length];
		for (var i = 0; i < password.Length; ++i)
		{
			spellOutItems[i] = new PasswordSpellOutItemDto
			{
				Letter = password[i],
				Word = spellOutMap.GetWordForChar(password[i])
			};
		}

		return spellOutItems;
	}
}
