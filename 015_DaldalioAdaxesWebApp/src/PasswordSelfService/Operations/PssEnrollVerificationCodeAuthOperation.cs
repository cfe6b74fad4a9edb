using System.Threading.Tasks;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Auth.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;


namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Operations
{
	/// <summary>
	/// A flag validating the fact that verification code has been successfully sent (to user's email).
	/// </summary>
	public class PssEnrollVerificationCodeAuthOperation : DirectoryOperation
	{
		private readonly string propertyName;
		private readonly string propertyValue;


		/// <summary>
		/// Initializes a new instance of the <see cref="PssEnrollVerificationCodeAuthOperation"/> class.
		/// </summary>
		/// 
		/// <param name="directoryObject">
		/// Directory object that OTP object belongs to.
		/// </param>
		/// 
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="directoryObject"/> is a <see langword="null"/> reference (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		/// 
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="directoryObject"/> is not managed.
		/// </exception>
		public PssEnrollVerificationCodeAuthOperation(IDirectoryObject directoryObject, string propertyName, string propertyValue)
			: base(directoryObject)
		{
			// Both values must be non-empty because they become the name and value of a directory
			// property modification.
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
			ExceptionHelper.ThrowIfNullOrEmpty(propertyValue, nameof(propertyValue));

			this.propertyName = propertyName;
			this.propertyValue = propertyValue;
		}


		/// <summary>
		/// Asynchronously executes operation synchronization.
		/// </summary>
		public override Task<OperationResult> ExecuteAsync()
		{
			// The value is written as a Unicode string to the named property.
			var modification = new DirectoryPropertyModificationDto(
					propertyName,
					DirectoryValueType.Unicode,
					propertyValue);

			// Modifications are only staged here; SetInfoAsync commits them, so the order of these
			// two calls matters.
			DirectoryObject.PutModifications(new[] { modification });
			return DirectoryObject.SetInfoAsync();
		}
	}
}
