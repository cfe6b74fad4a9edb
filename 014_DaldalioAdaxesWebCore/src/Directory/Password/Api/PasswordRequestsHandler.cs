/*
 * Serves the password-related MediatR requests: change-password checks and confirmation, password
 * generation, password requirements, reset options and SMS verification codes. Most handlers
 * follow the same path. They reject a null request, call EnsureOperationIsAllowed for the change
 * or reset setting, resolve the target through the base class's GetDirectoryObjectAsync, and then
 * call either the object's own interfaces or the IPasswordOps obtained from the service settings
 * object. The change and reset operations are passed whole to Context.OperationExecutor. The
 * private static helpers read and reconcile the three reset-password flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Operations;
using Daldalio.Adaxes.Web.Core.Directory.Password.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    /// <summary>
    /// Each attribute names one of the IRequestHandler interfaces the class implements, so there is
    /// one registration per request/response pair listed below.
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
    public class PasswordRequestsHandler : DirectoryObjectRequestHandlerBase,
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
        // Wraps IRandom to produce verification codes: the string GenerateRandomString builds from
        // the ten digit characters with a length of five.
        private sealed class VerificationCodeGenerator
        {
            private readonly IRandom random;
            private const string chars = "0123456789";
            private const int length = 5;

            public VerificationCodeGenerator(IRandom random)
            {
                this.random = random;
            }

            public string Generate()
            {
                return random.GenerateRandomString(chars.ToCharArray(), length);
            }
        }

        private readonly ICryptoManager cryptoManager;
        private readonly IDirectoryOperationExecutor operationExecutor;
        private readonly VerificationCodeGenerator verificationCodeGenerator;

        public PasswordRequestsHandler(IDirectoryObjectRequestHandlerContext context, ICryptoManager cryptoManager,
            IDirectoryOperationExecutor operationExecutor, IRandom random) : base(context)
        {
            this.cryptoManager = cryptoManager;
            this.operationExecutor = operationExecutor;
            // The generator is created per handler instance around the injected IRandom and is not
            // shared between instances.
            verificationCodeGenerator = new VerificationCodeGenerator(random);
        }

        // Turns the user's CanChangePassword result into a DTO, copying Type and Data unchanged
        // except for MinAgeViolation, whose Data is replaced with a millisecond value.
        public async Task<CanChangePasswordResultDto> Handle(CanChangePasswordRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsureOperationIsAllowed(HostAppOperationsSettings.ChangePassword);

            var directoryObj = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
            var oldDtoResult = directoryObj.CanChangePassword();

            var dtoResult = new CanChangePasswordResultDto
            {
                Type = oldDtoResult.Type,
                Data = oldDtoResult.Data
            };

            // Example: a Data of 86400 seconds becomes PasswordMinAgeMs 86,400,000; multiplying by
            // 1000L makes the arithmetic long, so large second counts do not overflow int.
            if (oldDtoResult.Type == CanChangePasswordResultType.MinAgeViolation)
            {
                // The unboxing cast requires Data to be a boxed int; any other runtime type throws
                // InvalidCastException.
                var passwordMinAgeSeconds = (int)oldDtoResult.Data;
                dtoResult.Data = new MinAgeViolationDataDto
                {
                    PasswordMinAgeMs = passwordMinAgeSeconds * 1000L
                };
            }

            return dtoResult;
        }

        // On Valid the DTO carries only the type, so any Data from the confirm result is dropped;
        // for every other result type both Type and Data are copied through.
        public async Task<ConfirmPasswordResultDto> Handle(ConfirmPasswordRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsureOperationIsAllowed(HostAppOperationsSettings.ChangePassword);

            var dirObj = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
            var confirmResult = dirObj.ConfirmPassword(request.Password);
            if (confirmResult.Type == ConfirmPasswordResultType.Valid)
            {
                return new ConfirmPasswordResultDto {
                    // We're distancing the module from the operation result types, since it's likely to be used somewhere else
                    // in the future - this is not specific enough for the custom code module.
                    Type = ConfirmPasswordResultType.Valid,
                };
            }

            return new ConfirmPasswordResultDto
            {
                Type = confirmResult.Type,
                Data = confirmResult.Data
            };
        }

        // The password comes from the service-wide IPasswordOps but is generated for the specific
        // target object, which that call receives.
        public async Task<string> Handle(GenerateForChangePasswordRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsureOperationIsAllowed(HostAppOperationsSettings.ChangePassword);

            var passwordOps = await GetPasswordOps();
            var obj = await GetDirectoryObjectAsync(request.DirectoryObject);

            return passwordOps.GeneratePassword(obj);
        }

        public async Task<PasswordRequirementDto[]> Handle(GetChangePasswordRequirementsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsureOperationIsAllowed(HostAppOperationsSettings.ChangePassword);

            var directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
            var passwordOps = await GetPasswordOps();

            return passwordOps.GetChangePasswordRequirements(directoryObject);
        }

        // This handler does no null check or operation-setting check itself; the whole request
        // goes to the executor together with the ChangePasswordOperation type.
        public async Task<OperationResult> Handle(ChangePasswordRequest request, CancellationToken cancellationToken)
        {
            return await Context.OperationExecutor.ExecuteOperationAsync<ChangePasswordRequest, ChangePasswordOperation>(request);
        }

        // Only the reset setting is checked here; the options are read from the current directory
        // values by GetResetPasswordOptions.
        public async Task<ResetPasswordOptions> Handle(GetResetPasswordOptionsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsureOperationIsAllowed(HostAppOperationsSettings.ResetPassword);

            var obj = await GetDirectoryObjectAsync(request.DirectoryObject);

            return await GetResetPasswordOptions(obj);
        }

        // Unlike the other handlers, this one does not call EnsureOperationIsAllowed. Requirements
        // are computed only when exactly one key is sent; for several keys a single Count
        // requirement is returned.
        public async Task<PasswordRequirementDto[]> Handle(GetResetPasswordRequirementsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var passwordOps = await GetPasswordOps();

            // DirectoryObjects is dereferenced without a null check, so a null array throws here;
            // an empty array takes the else branch.
            if (request.DirectoryObjects.Length == 1)
            {
                IDirectoryObject obj;

                // For an unbound child the object is loaded by key and the requirements are taken
                // from the new-user variant, keyed by the object's DN.
                if (IsUnboundChild(request.DirectoryObjects[0], out var key))
                {
                    obj = await GetUnboundChildAsync(key);

                    return passwordOps.GetResetPasswordRequirementsForNewUser(new DNDirectoryObjectKey(obj.GetObjectDN()));
                }
                else
                {
                    obj = await GetDirectoryObjectAsync(request.DirectoryObjects[0]);

                    return passwordOps.GetResetPasswordRequirements(obj);
                }
            }
            else
            {
                // With zero or several targets no per-object policy is evaluated, and the client
                // receives only a plain Count requirement.
                return new PasswordRequirementDto[] { new PlainPasswordRequirementDto(PasswordRequirementType.Count) };
            }
        }

        // Generates the code before the lookup, fetches the object directly from
        // DirectoryObjectProvider and checks it can be read, sends the code by SMS, and then
        // returns the same code to the caller. The request is not null-checked here.
        public async Task<string> Handle(SendVerificationCodeRequest request, CancellationToken cancellationToken)
        {
            var randomCode = verificationCodeGenerator.Generate();

            IDirectoryObject obj;
            try
            {
                obj = await Context.DirectoryObjectProvider.GetObjectAsync(request.DirectoryObject);
                Context.ThrowIfCanNotBeRead(obj);
            }
            catch(DirectoryObjectNotFoundException)
            {
                // The not-found exception is mapped to ItemNotFoundException, so callers see the
                // web layer's error type rather than the directory one.
                throw new ItemNotFoundException(Strings.ObjectNotExist);
            }
            // An SMS failure is reported inside the operation result rather than thrown, so it is
            // rethrown here and no code is returned when sending failed.
            var operationResult = await obj.As<ISendSmsOps>().SendSmsAsync(randomCode);
            if (operationResult.Exception != null)
                throw operationResult.Exception;

            return randomCode;
        }

        // Picks one password for a set of targets. An empty or null list yields a target-less
        // password, a single unbound child yields a new-user password, and otherwise the longest
        // password generated across the listed objects is returned.
        public async Task<string> Handle(GenerateForResetPasswordRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var passwordOps = await GetPasswordOps();

            if (request.DirectoryObjects == null || request.DirectoryObjects.Length == 0)
            {
                // Passing null asks IPasswordOps for a password without any target object.
                return passwordOps.GeneratePassword(null);
            }

            if (request.DirectoryObjects.Length == 1 && IsUnboundChild(request.DirectoryObjects[0], out var key))
            {
                var obj = await GetUnboundChildAsync(key);

                return passwordOps.GeneratePasswordForNewUser(new DNDirectoryObjectKey(obj.GetObjectDN()));
            }
            else
            {
                // Keeps the longest candidate. Example: objects yielding 12, 16 and 14 characters
                // return the 16-character password, and on equal lengths the earlier one is kept.
                string pwd = null;

                int counter = 0;
                foreach (var objKey in request.DirectoryObjects)
                {
                    // The counter also counts keys that turn out not to exist. Because it is
                    // incremented before the check, the loop stops after the 101st key has been
                    // processed.
                    counter++;

                    // skip objects that do not exist
                    try
                    {
                        var obj = await GetDirectoryObjectAsync(objKey);

                        var objectPwd = passwordOps.GeneratePassword(obj);
                        if (pwd == null || pwd.Length < objectPwd.Length)
                        {
                            pwd = objectPwd;
                        }
                    }
                    catch (DirectoryObjectNotFoundException)
                    {
                    }

                    // we do not want for too much searching, stop after 100 objects
                    // and use the longest password found so far
                    if (counter > 100)
                    {
                        break;
                    }
                }

                // If every key was missing, pwd is still null and a target-less password is
                // generated instead.
                return pwd ?? passwordOps.GeneratePassword(null);
            }
        } // Handle()

        public async Task<OperationResult> Handle(ResetPasswordRequest request, CancellationToken cancellationToken)
        {
            // As with change password, validation and permission checks are not done here; the
            // request goes straight to the executor with ResetPasswordOperation.
            return await Context.OperationExecutor.ExecuteOperationAsync<ResetPasswordRequest, ResetPasswordOperation>(request);
        }

        // The target object is optional; without one the password is generated with no object, as
        // in the empty-list case of the reset generator.
        public async Task<string> Handle(GeneratePasswordRestApiRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var passwordOps = await GetPasswordOps();
            var directoryObject = request.DirectoryObject != null
                ? await GetDirectoryObjectAsync(request.DirectoryObject)
                : null;

            return passwordOps.GeneratePassword(directoryObject);
        }

        // Fetches the ServiceSettings well-known object on every call and views it as
        // IPasswordOps, so each handler that needs it performs one provider lookup.
        private async Task<IPasswordOps> GetPasswordOps()
        {
            return (await Context.DirectoryObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ServiceSettings))
                .As<IPasswordOps>();
        }

        // Reads the three properties in a single GetPropertiesAsync call and derives the reset
        // flags from them; a missing property leaves its flag false.
        private static async Task<ResetPasswordOptions> GetResetPasswordOptions(IDirectoryObject directoryObj)
        {
            var propertyNames = new[] { "adm-CanNotChangePassword", "pwdLastSet", "userAccountControl" };
            var directoryProperties = await directoryObj.GetPropertiesAsync(propertyNames);

            bool passwordNeverExpires = false;
            if (directoryProperties.TryGetFirstValue("userAccountControl", out int userAccountControl))
            {
                // Never-expires is a bit test on userAccountControl, so other flags set in the
                // same value do not affect the result.
                passwordNeverExpires = (userAccountControl & (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0;
            }

            bool mustChangePassword = false;
            // Must-change is reported only when the password can expire and pwdLastSet reads back
            // with kind Unspecified; otherwise it stays false.
            if (!passwordNeverExpires && directoryProperties.TryGetFirstValue("pwdLastSet", out global::Daldalio.Adaxes.Models.Directory.TimestampDto dateTime))
            {
                mustChangePassword = dateTime.Kind == global::Daldalio.Adaxes.Models.Directory.TimestampKind.Unspecified;
            }

            directoryProperties.TryGetFirstValue("adm-CanNotChangePassword", out bool cannotChangePassword);

            return new ResetPasswordOptions
            {
                CannotChangePassword = cannotChangePassword,
                MustChangePassword = mustChangePassword,
                PasswordNeverExpires = passwordNeverExpires
            };
        }

        // Reconciles requested options with current values, where null means keep the current
        // value, and mutates the passed options. MustChangePassword true together with an explicit
        // true CannotChangePassword or PasswordNeverExpires throws. If either of those was not
        // sent but is currently on, it is switched off and the permission to modify its attribute
        // is checked. When MustChangePassword is not sent, a true CannotChangePassword or
        // PasswordNeverExpires clears a currently set must-change flag.
        private static async Task EnsureResetPasswordOptionsValid(ResetPasswordOptions options, IDirectoryObject directoryObj)
        {
            // Get current directory values and compare.
            // This way - if a value is not passed in the request 
            // it will not be changed (see AccountDialog.Apply()).

            var oldOptions = await GetResetPasswordOptions(directoryObj);

            if (options.MustChangePassword != null)
            {
                if (options.MustChangePassword.Value)
                {
                    // Collects only the attributes that this method will change implicitly; it
                    // stays null when nothing is implied, so no permission lookup happens.
                    List<string> affectedProps = null;

                    if (options.CannotChangePassword != null)
                    {
                        if (options.CannotChangePassword.Value)
                        {
                            throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorOptionsAreMutuallyExclusive, nameof(options.MustChangePassword), nameof(options.CannotChangePassword)));
                        }
                    }
                    else if (oldOptions.CannotChangePassword == true)
                    {
                        // Example: the request sets MustChangePassword true and omits
                        // CannotChangePassword, but the user currently has it on, so it is cleared
                        // and adm-CanNotChangePassword must be modifiable.
                        affectedProps = new List<string>
                        {
                            "adm-CanNotChangePassword",
                        };

                        options.CannotChangePassword = false;
                    }

                    if (options.PasswordNeverExpires != null)
                    {
                        if (options.PasswordNeverExpires.Value)
                        {
                            throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorOptionsAreMutuallyExclusive, nameof(options.MustChangePassword), nameof(options.PasswordNeverExpires)));
                        }
                    }
                    else if (oldOptions.PasswordNeverExpires == true)
                    {
                        // The list may already hold adm-CanNotChangePassword, so it is reused and
                        // not replaced.
                        affectedProps = affectedProps ?? new List<string>();
                        affectedProps.Add("userAccountControl");

                        options.PasswordNeverExpires = false;
                    }

                    if (affectedProps != null)
                    {
                        await EnsureCanModifyProperties(directoryObj, affectedProps);
                    }
                }
            }
            else
            {
                // When must-change is not being set, only true values of the other two flags
                // matter; false or null leave MustChangePassword untouched.
                if (options.CannotChangePassword != null)
                {
                    if (options.CannotChangePassword.Value)
                    {
                        if (oldOptions.MustChangePassword == true)
                        {
                            options.MustChangePassword = false;
                        }
                    }
                }

                if (options.PasswordNeverExpires != null)
                {
                    if (options.PasswordNeverExpires.Value)
                    {
                        if (oldOptions.MustChangePassword == true)
                        {
                            options.MustChangePassword = false;
                        }
                    }
                }
            }
        }

        // Asks the object which operations are allowed and requires every listed attribute to be
        // modifiable, throwing UnauthorizedAccessException on the first one that is not. Any
        // failure while fetching the allowed operations returns with no check at all.
        private static async Task EnsureCanModifyProperties(IDirectoryObject directoryObj, List<string> props)
        {
            IDirectoryObjectAllowedOpsProvider provider = directoryObj.As<IDirectoryObjectAllowedOpsProvider>();
            DirectoryObjectAllowedOperations allowedOps;

            try
            {
                allowedOps = await provider.GetAllowedOperations();
            }
            catch (Exception)
            {
                // Ignore errors such as Server Not Operational or No Such User.
                return;
            }

            foreach (var prop in props)
            {
                // if allowedOps.PropertiesAllowedToModify is NULL - this means that Rap is not configured 
                // and, therefore, all modifications are allowed.
                bool isModificationAllowed = false;
                if (allowedOps.PropertiesAllowedToModify != null) 
                {
                    // Names are compared ordinally and case-insensitively, so UserAccountControl
                    // in the allowed list matches userAccountControl.
                    isModificationAllowed = Array.Exists(allowedOps.PropertiesAllowedToModify, allowedProp => StringComparer.OrdinalIgnoreCase.Equals(allowedProp, prop));
                }
                
                if (!isModificationAllowed)
                {
                    throw new UnauthorizedAccessException(Strings.ErrorNoPermsMustChangePwdConflictOptions);
                }
            }
        }
    }
}
