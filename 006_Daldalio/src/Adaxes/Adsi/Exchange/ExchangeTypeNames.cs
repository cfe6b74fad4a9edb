/*
 * Holds fully qualified type names of Exchange and PowerShell exceptions, plus one Exchange data
 * type, as compile-time string constants, so each type can be named as text without a reference to
 * the assembly that defines it.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	internal static class ExchangeTypeNames
	{
		public const string ManagementObjectAlreadyExistsException = "Microsoft.Exchange.Configuration.Tasks.ManagementObjectAlreadyExistsException";
		public const string ManagementObjectNotFoundException = "Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException";
		public const string ParameterBindingException = "System.Management.Automation.ParameterBindingException";
		public const string AccessDeniedException = "Microsoft.Exchange.Data.Storage.AccessDeniedException";
		public const string ADScopeException = "Microsoft.Exchange.Data.Directory.ADScopeException";
		public const string ProvisioningValidationException = "Microsoft.Exchange.Configuration.ObjectModel.ProvisioningValidationException";
		public const string RecipientTaskException = "Microsoft.Exchange.Management.Tasks.RecipientTaskException";
		public const string InvalidExternalUserIdException = "Microsoft.Exchange.Management.StoreTasks.InvalidExternalUserIdException";
		/// <summary>
		/// Also a System.Management.Automation type but distinct from ParameterBindingException, so
		/// a name comparison against one does not match the other.
		/// </summary>
		public const string ParameterBindingArgumentTransformationException = "System.Management.Automation.ParameterBindingArgumentTransformationException";
		public const string UnableToWriteToAadException = "Microsoft.Exchange.Configuration.Common.LocStrings.UnableToWriteToAadException";
		/// <summary>
		/// Same short name as UnableToWriteToAadException but in the DualWrite namespace, so a
		/// full-name comparison against one constant misses the other.
		/// </summary>
		public const string UnableToWriteToAadException2 = "Microsoft.Exchange.Configuration.DualWrite.LocStrings.UnableToWriteToAadException";
		public const string ADFilterExceptionName = "Microsoft.Exchange.Data.Directory.ADFilterException";
		/// <summary>
		/// A System type rather than an Exchange one.
		/// </summary>
		public const string InvalidOperationException = "System.InvalidOperationException";
		/// <summary>
		/// Not an exception: names an Exchange time-span data type.
		/// </summary>
		public const string EnhancedTimeSpan = "Microsoft.Exchange.Data.EnhancedTimeSpan";
	}
}
