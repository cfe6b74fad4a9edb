/*
 * Resets a user's password to a freshly generated random one and returns the result of
 * SetPasswordAsync; this code does not put the password into the result.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class ResetAccountOperation : DirectoryOperation
{
	public ResetAccountOperation(IDirectoryObject directoryObject) : base(directoryObject)
	{
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		var directoryUser = DirectoryObject.As<IDirectoryUser>();
		var password = GenerateRandomPassword();
		return directoryUser.SetPasswordAsync(password);
	}

	private static string GenerateRandomPassword()
	{
		const string lower = "abcdefghijklmnopqrstuvwxyz";
		const string upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		const string digits = "0123456789";
		const string symbols = "!#$%&*+-=?@_";

		// Draws 20 characters from the combined pool, then overwrites the first four with one
		// lowercase letter, one uppercase letter, one digit and one symbol so every class appears.
		// The shuffle then moves those guaranteed characters away from fixed positions.
		char[] chars = RandomNumberGenerator.GetItems<char>((lower + upper + digits + symbols).AsSpan(), 20);
		chars[0] = lower[RandomNumberGenerator.GetInt32(lower.Length)];
		chars[1] = upper[RandomNumberGenerator.GetInt32(upper.Length)];
		chars[2] = digits[RandomNumberGenerator.GetInt32(digits.Length)];
		chars[3] = symbols[RandomNumberGenerator.GetInt32(symbols.Length)];
		RandomNumberGenerator.Shuffle(chars.AsSpan());

		return new string(chars);
	}
}
