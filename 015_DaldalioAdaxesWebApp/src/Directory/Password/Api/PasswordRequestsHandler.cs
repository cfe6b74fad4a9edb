/*
 * MediatR request handlers for password work on directory users: checking whether a password can
 * be changed, confirming a password, generating passwords, reporting password requirements,
 * changing and resetting passwords, and sending an SMS verification code. Each Handle rejects a
 * null request. Most then pass the ChangePassword or ResetPassword configuration restriction check
 * and load the target object through the base class. The work is then done by calling the user
 * object, by calling IPasswordOps taken from the product settings object, or by building an
 * operation that the shared executor runs. Encrypted passwords are decrypted in place before use,
 * and reset options are read and reconciled with the user's current state before a reset runs.
 */
using MediatR;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Directory.Password.Dto;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

/// <summary>
/// One registration per implemented interface, so that each of the eleven request types resolves to
/// this class through dependency injection.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<CanChangePasswordRequest, CanChangePasswordResultDto>))]
[ServiceRegistration(typeof(IRequestHandler<ConfirmPasswordRequest, ConfirmPasswordResultDto>))]
[ServiceRegistration(typeof(IRequestHandler<GenerateForChangePasswordRequest, string>))]
[ServiceRegistration(typeof(IRequestHandler<GetChangePasswordRequirementsRequest, PasswordRequirementDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<ChangePasswordRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<GetResetPasswordOptionsRequest, ResetPasswordOptions>))]
[ServiceRegistration(typeof(IRequestHandler<GetResetPasswordRequirementsRequest, PasswordRequirementDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<SendVerificationCodeRequest, string>))]
[ServiceRegistration(typeof(IRequestHandler<GenerateForResetPasswordRequest, string>))]
[ServiceRegistration(typeof(IRequestHandler<ResetPasswordRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<GeneratePasswordRestApiRequest, string>))]
public class PasswordRequestsHandler :
 AppDirectoryObjectRequestHandlerBase,
 IRequestHandler<CanChangePasswordRequest, CanChangePasswordResultDto>,
 IRequestHandler<ConfirmPasswordRequest, ConfirmPasswordResultDto>,
 IRequestHandler<GenerateForChangePasswordRequest, string>,
 IRequestHandler<GetChangePasswordRequirementsRequest, PasswordRequirementDto[]>,
 IRequestHandler<ChangePasswordRequest, OperationResult>,
 IRequestHandler<GetResetPasswordOptionsRequest, ResetPasswordOptions>,
 IRequestHandler<GetResetPasswordRequirementsRequest, PasswordRequirementDto[]>,
 IRequestHandler<SendVerificationCodeRequest, string>,
 IRequestHandler<GenerateForResetPasswordRequest, string>,
 IRequestHandler<ResetPasswordRequest, OperationResult>,
 IRequestHandler<GeneratePasswordRestApiRequest, string>
{
 // Used to decrypt password values carried in requests; Decrypt mutates the request's value object
 // in place.
 private readonly ICryptoManager cryptoManager;
 private readonly IDirectoryOperationExecutor operationExecutor;
 private readonly IValueReferenceUtils valueReferenceUtils;
 // Source of the digits for SMS verification codes.
 private readonly IRandom random;

 public PasswordRequestsHandler(
  IDirectoryObjectRequestHandlerContext context,
  ICryptoManager cryptoManager,
  IDirectoryOperationExecutor operationExecutor,
  IValueReferenceUtils valueReferenceUtils,
  IRandom random)
  : base(context)
 {
  this.cryptoManager = cryptoManager;
  this.operationExecutor = operationExecutor;
  this.valueReferenceUtils = valueReferenceUtils;
  this.random = random;
 }

 public async Task<CanChangePasswordResultDto> Handle(CanChangePasswordRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ChangePassword);

  var user = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
  var result = user.CanChangePassword();
  var resultDto = new CanChangePasswordResultDto()
  {
   Type = result.Type,
   Data = result.Data,
  };
  // Only this result type has its Data reshaped; every other type passes through with Data
  // unchanged. The boxed Data is unboxed as an int count of seconds and sent as milliseconds, for
  // example 3600 seconds becomes 3,600,000 ms; multiplying by 1000L keeps the product in long
  // range.
  if (result.Type == CanChangePasswordResultType.MinPasswordAgeViolation)
  {
   var secondsToChange = (int)result.Data!;
   resultDto.Data = new MinAgeViolationDataDto()
   {
    PasswordMinAgeMs = secondsToChange * 1000L,
   };
  }
  return resultDto;
 }

 public async Task<ConfirmPasswordResultDto> Handle(ConfirmPasswordRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ChangePassword);

  // Decrypt must run before Value is read, because Value holds the plaintext only after
  // decryption.
  request.Password.Decrypt(cryptoManager);
  var user = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
  var result = user.ConfirmPassword(request.Password.Value!);

  // A user result whose numeric type is 1000 is reported as ConfirmPasswordResultType.Ok with no
  // data; any other type is passed through with its data.
  const ConfirmPasswordResultType Ok = (ConfirmPasswordResultType)1000;
  if (result.Type == Ok)
  {
   return new ConfirmPasswordResultDto()
   {
    Type = ConfirmPasswordResultType.Ok,
   };
  }

  return new ConfirmPasswordResultDto()
  {
   Type = result.Type,
   Data = result.Data,
  };
 }

 public async Task<string> Handle(GenerateForChangePasswordRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ChangePassword);

  // Password generation follows the rules exposed by the product settings object; see
  // GetPasswordOps.
  var passwordOps = await GetPasswordOps();
  var obj = await GetDirectoryObjectAsync(request.DirectoryObject);
  return passwordOps.GeneratePassword(obj);
 }

 public async Task<PasswordRequirementDto[]> Handle(GetChangePasswordRequirementsRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ChangePassword);

  IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);

  var passwordOps = await GetPasswordOps();
  return passwordOps.GetChangePasswordRequirements(directoryObject);
 }

 public async Task<OperationResult> Handle(ChangePasswordRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ChangePassword);

  // Both passwords are decrypted in place before their values are read; the values are passed on
  // without null checks.
  request.OldPassword.Decrypt(cryptoManager);
  var oldPasswordValue = request.OldPassword.Value;

  request.NewPassword.Decrypt(cryptoManager);
  var newPasswordValue = request.NewPassword.Value;

  var obj = await GetDirectoryObjectAsync(request.DirectoryObject);
  var operation = new ChangePasswordOperation(obj, oldPasswordValue, newPasswordValue);
  // The executor's result is returned as is; unlike the SMS handler, an exception carried in the
  // result is not rethrown here.
  var result = await operationExecutor.ExecuteOperationAsync(operation);

  return result;
 }

 public async Task<ResetPasswordOptions> Handle(GetResetPasswordOptionsRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ResetPassword);

  var directoryObj = await GetDirectoryObjectAsync(request.DirectoryObject);

  var resOptions = await GetResetPasswordOptions(directoryObj);
  return resOptions;
 }

 public async Task<PasswordRequirementDto[]> Handle(GetResetPasswordRequirementsRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  var passwordOps = await GetPasswordOps();

  // Object-specific requirements are computed only for a single key; zero or several keys fall
  // through to one generic RandomOrNoPassword requirement.
  if (request.DirectoryObjects.Length == 1)
  {
   // For an unbound-child key, the requirements are computed for a new user at the DN of the
   // object returned by GetUnboundChildAsync, rather than for an existing object.
   if (DirectoryObjectRequestHandlerBase.IsUnboundChild(request.DirectoryObjects[0], out var unboundChildInfo))
   {
    var container = await GetUnboundChildAsync(unboundChildInfo!);
    return passwordOps.GetResetPasswordRequirementsForNewUser(
     new DNDirectoryObjectKey(container.GetObjectDN()));
   }

   var obj = await GetDirectoryObjectAsync(request.DirectoryObjects[0]);
   return passwordOps.GetResetPasswordRequirements(obj);
  }

  return new[] { new PlainPasswordRequirementDto(PasswordRequirementType.RandomOrNoPassword) };
 }

 public async Task<string> Handle(SendVerificationCodeRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ResetPassword);

  var directoryObj = await GetDirectoryObjectAsync(request.DirectoryObject);
  // Five characters drawn from the ten digits, for example "04817"; as a string, leading zeros are
  // kept.
  var randomCode = random.GenerateRandomString("0123456789".ToCharArray(), 5);
  var operation = new SendSmsOperation(directoryObj, randomCode);
  var result = await operationExecutor.ExecuteOperationAsync(operation);
  // The code is returned only when the send operation reports no exception; a failure is rethrown
  // to the caller.
  if (result.Exception != null)
  {
   throw result.Exception;
  }

  return randomCode;
 }

 public async Task<string> Handle(GenerateForResetPasswordRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  var passwordOps = await GetPasswordOps();

  // With no keys, a password is generated without an object, so only the general rules can apply.
  if (request.DirectoryObjects == null || request.DirectoryObjects.Length == 0)
  {
   return passwordOps.GeneratePassword(null);
  }

  if (request.DirectoryObjects.Length == 1)
  {
   if (DirectoryObjectRequestHandlerBase.IsUnboundChild(request.DirectoryObjects[0], out var unboundChildInfo))
   {
    var container = await GetUnboundChildAsync(unboundChildInfo!);
    return passwordOps.GeneratePasswordForNewUser(
     new DNDirectoryObjectKey(container.GetObjectDN()));
   }
  }

  // With several keys, or one key that is not an unbound child, a password is generated for each
  // object and the longest is kept; on equal lengths the first one wins.
  string? longestPassword = null;
  int processedCount = 0;
  foreach (var key in request.DirectoryObjects)
  {
   try
   {
    var obj = await GetDirectoryObjectAsync(key);
    var password = passwordOps.GeneratePassword(obj);
    if (longestPassword == null || longestPassword.Length < password.Length)
    {
     longestPassword = password;
    }
   }
   catch (DirectoryObjectNotFoundException)
   {
   }
   // Objects that are not found are skipped but still counted toward the limit.
   ++processedCount;
   // The counter is incremented after each key, so the loop stops after the 101st key; later keys
   // are ignored.
   if (processedCount > 100)
   {
    // Not worth checking all the objects, just check some of them:
    break;
   }
  }
  // If no object yielded a password, for example because every key was not found, a generic
  // password is generated instead.
  return longestPassword ?? passwordOps.GeneratePassword(null);
 }

 public async Task<OperationResult> Handle(ResetPasswordRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  AppDirectoryObjectRequestHandlerBase.EnsureOperationIsAllowed(ConfigurationRestrictor.ResetPassword);

  var directoryObj = await GetDirectoryObjectAsync(request.DirectoryObject);

  string newPassword;
  // An explicit password takes precedence. Otherwise PasswordTemplate is resolved against the
  // object, and a null result becomes an empty string.
  if (request.Password != null)
  {
   request.Password.Decrypt(cryptoManager);
   newPassword = request.Password.Value!;
  }
  else
  {
   newPassword = this.valueReferenceUtils.Resolve(request.PasswordTemplate, directoryObj, null) ?? string.Empty;
  }

  // This call may rewrite request.Options, so it must run before the operation is built; the
  // operation then carries the adjusted flags. Options is assumed non-null.
  await EnsureResetPasswordOptionsValid(request.Options!, directoryObj);

  var operation = new ResetPasswordOperation(directoryObj, newPassword, request.Options!, request.UnlockAccount);
  var result = await operationExecutor.ExecuteOperationAsync(operation);

  return result;
 }

 public async Task<string> Handle(GeneratePasswordRestApiRequest request, CancellationToken cancellationToken)
 {
  ExceptionHelper.ThrowIfNull(request, nameof(request));

  var passwordOps = await GetPasswordOps();
  var directoryObj = await GetDirectoryObjectAsync(request.DirectoryObject);
  return passwordOps.GeneratePassword(directoryObj);
 }

 private async Task<IPasswordOps> GetPasswordOps()
 {
  // IPasswordOps is obtained by casting the well-known product settings object, so every
  // generation and requirement call goes through that single object.
  var ops = await Context.DirectoryObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.AdaxesProductSettings);
  return ops.As<IPasswordOps>();
 }

 private static async Task<ResetPasswordOptions> GetResetPasswordOptions(IDirectoryObject directoryObj)
 {
  // All three flags are read in one property fetch.
  var propNames = new string[]
  {
   "adm-CanNotChangePassword",
   "pwdLastSet",
   "userAccountControl"
  };

  var props = await directoryObj.GetPropertiesAsync(propNames);

  // PasswordNeverExpires is this bit of userAccountControl: 0x10200 gives true, 0x200 gives false,
  // and a missing value leaves it false.
  const int UF_DONT_EXPIRE_PASSWD = 0x10000;

  bool passwordNeverExpires = false;
  if (props.TryGetFirstValue("userAccountControl", out int userAccountControl))
  {
   passwordNeverExpires = (userAccountControl & UF_DONT_EXPIRE_PASSWD) != 0;
  }

  bool mustChangePassword = false;
  // A must-change state is reported only for a password that can expire and whose pwdLastSet is of
  // the Zero timestamp kind; when the password never expires, this stays false whatever pwdLastSet
  // holds.
  if (!passwordNeverExpires && props.TryGetFirstValue("pwdLastSet", out TimestampDto pwdLastSet))
  {
   mustChangePassword = pwdLastSet.Kind == TimestampKind.Zero;
  }

  // The return value is not checked, so whatever the out variable holds when the property is
  // missing is used.
  props.TryGetFirstValue("adm-CanNotChangePassword", out bool cannotChangePassword);

  return new ResetPasswordOptions(cannotChangePassword, mustChangePassword, passwordNeverExpires);
 }

 private static async Task EnsureResetPasswordOptionsValid(ResetPasswordOptions options, IDirectoryObject directoryObj)
 {
  // The user's current flags decide which options the request did not mention (null) must be
  // turned off implicitly.
  var userOptions = await GetResetPasswordOptions(directoryObj);

  // MustChangePassword true conflicts with CannotChangePassword true or PasswordNeverExpires true
  // and is rejected. When either of those is unset but currently on for the user, it is set to
  // false and its property is queued for a permission check.
  if (options.MustChangePassword == true)
  {
   List<string>? propsToModify = null;
   if (options.CannotChangePassword == true)
   {
    var errorMsg = string.Format(
     CultureInfo.CurrentCulture,
     Strings.ErrorOptionsAreMutuallyExclusive,
     nameof(ResetPasswordOptions.MustChangePassword), nameof(ResetPasswordOptions.CannotChangePassword));
    throw new InvalidRequestException(errorMsg);
   }
   else if (options.CannotChangePassword == null && userOptions.CannotChangePassword == true)
   {
    propsToModify = new List<string>()
    {
     "adm-CanNotChangePassword"
    };
    // For example, with MustChangePassword true, CannotChangePassword null and the user's current
    // flag true, the reset also clears adm-CanNotChangePassword.
    options.CannotChangePassword = false;
   }

   if (options.PasswordNeverExpires == true)
   {
    var errorMsg = string.Format(
     CultureInfo.CurrentCulture,
     Strings.ErrorOptionsAreMutuallyExclusive,
     nameof(ResetPasswordOptions.MustChangePassword), nameof(ResetPasswordOptions.PasswordNeverExpires));
    throw new InvalidRequestException(errorMsg);
   }
   else if (options.PasswordNeverExpires == null && userOptions.PasswordNeverExpires == true)
   {
    propsToModify ??= new List<string>();
    propsToModify.Add("userAccountControl");
    options.PasswordNeverExpires = false;
   }

   // The permission check runs only when some property will change without the request naming it.
   if (propsToModify != null)
   {
    await EnsureCanModifyProperties(directoryObj, propsToModify);
   }
  }
  else if (options.MustChangePassword == null)
  {
   if (options.CannotChangePassword == true)
   {
    if (userOptions.MustChangePassword == true)
    {
     options.MustChangePassword = false;
    }
   }

   if (options.PasswordNeverExpires == true)
   {
    if (userOptions.MustChangePassword == true)
    {
     options.MustChangePassword = false;
    }
   }
  }
 }

 // Throws UnauthorizedAccessException at the first listed property that is not allowed. If the
 // allowed operations cannot be retrieved, any exception is swallowed and the method returns
 // without checking.
 private static async Task EnsureCanModifyProperties(IDirectoryObject directoryObj, List<string> props)
 {
  var allowedOpsProvider = directoryObj.As<IDirectoryObjectAllowedOpsProvider>();
  DirectoryObjectAllowedOperations allowedOps;
  try
  {
   allowedOps = await allowedOpsProvider.GetAllowedOperations();
  }
  catch (Exception)
  {
   return;
  }

  foreach (var prop in props)
  {
   bool isAllowedToModify = false;
   // A null allowed list counts as no permission; names are matched ordinal and
   // case-insensitively.
   if (allowedOps.PropertiesAllowedToModify != null)
   {
    isAllowedToModify = Array.Exists(allowedOps.PropertiesAllowedToModify,
      (allowedProp) => StringComparer.OrdinalIgnoreCase.Equals(allowedProp, prop));
   }

   if (!isAllowedToModify)
   {
    throw new UnauthorizedAccessException(Strings.ErrorNoPermsMustChangePwdConflictOptions);
   }
  }
 }
}
