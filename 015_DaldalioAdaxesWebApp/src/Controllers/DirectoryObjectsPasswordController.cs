/*
 * Exposes password operations under api/directoryObjects/password for authenticated callers,
 * grouped into change/ routes, reset/ routes and spellOut. Each action binds its request and
 * returns the task from Mediator.Send unchanged, so all logic lives in the handlers. Requests come
 * from the JSON body, except reset/options, which reads the query string. The controller keeps no
 * state and enforces no order of calls between routes.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Password.Api;
using Daldalio.Adaxes.Web.Core.Directory.Password.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers
{
   /// <summary>
   /// Each action template is appended here, so change/confirm becomes POST
   /// api/directoryObjects/password/change/confirm. Every action requires authorization and carries
   /// the WebInterface configuration filter.
   /// </summary>
   [Route("api/directoryObjects/password")]
   [Authorize]
   [ApiController]
   [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
   public class DirectoryObjectsPasswordController : MediatorApiController
   {
      /// <summary>
      /// Every action here except reset/options is a POST, so even read-only queries such as
      /// canChange and getRequirements take their input from the body.
      /// </summary>
      [HttpPost("change/canChange")]
      public Task<CanChangePasswordResultDto> CanChangePassword(CanChangePasswordRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("change/confirm")]
      public Task<ConfirmPasswordResultDto> Confirm(ConfirmPasswordRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("change/getRequirements")]
      public Task<PasswordRequirementDto[]> GetChangePasswordRequirements(GetChangePasswordRequirementsRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// Returns the generated password as a plain string, and reset/generate below does the same
      /// for the reset flow with its own request type.
      /// </summary>
      [HttpPost("change/generate")]
      public Task<string> GenerateForChangePassword(GenerateForChangePasswordRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("change")]
      public Task<OperationResult> ChangePassword(ChangePasswordRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpGet("reset/options")]
      public Task<ResetPasswordOptions> GetResetPasswordOptions([FromQuery] GetResetPasswordOptionsRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// The handler's result comes back as a string rather than an OperationResult.
      /// </summary>
      [HttpPost("reset/sendVerificationCode")]
      public Task<string> SendVerificationCode(SendVerificationCodeRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("reset/generate")]
      public Task<string> GenerateForResetPassword(GenerateForResetPasswordRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// This action has the same name as GenerateForResetPassword above and is selected by its
      /// route, reset/getRequirements, and by its GetResetPasswordRequirementsRequest parameter. It
      /// returns requirement DTOs, not a password.
      /// </summary>
      [HttpPost("reset/getRequirements")]
      public Task<PasswordRequirementDto[]> GenerateForResetPassword(GetResetPasswordRequirementsRequest request)
      {
         return Mediator.Send(request);
      }
      
      [HttpPost("reset")]
      public Task<OperationResult> ResetPassword(ResetPasswordRequest request)
      {
         return Mediator.Send(request);
      }
      
      /// <summary>
      /// This route sits directly under the password prefix rather than under change/ or reset/.
      /// </summary>
      [HttpPost("spellOut")]
      public Task<PasswordSpellOutItemDto[]> SpellOut(SpellOutPasswordRequest request)
      {
         return Mediator.Send(request);
      }
   }
}
