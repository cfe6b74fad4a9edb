/*
 * Exposes directory-object operations as HTTP endpoints under api/directoryObjects for
 * authenticated callers. Each action is a thin pass-through. ASP.NET Core binds the request object
 * from the query string where FromQuery is set, or from the JSON body otherwise, and the action
 * returns the task from Mediator.Send unchanged. Mediator comes from the MediatorApiController
 * base. The controller keeps no state of its own, so what each endpoint does is decided by
 * whatever handles its request type. Several actions first pass the request to
 * ExceptionHelper.ThrowIfNull before dispatching it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.CustomCommands.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Group.Api;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365.Api;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Api;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Dto;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects.Api;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.Directory.Api.UserAdvancedParams;
using Daldalio.Adaxes.Web.Core.Directory.Password.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using UpdateRuleBasedMembersRequest = Daldalio.Adaxes.Web.Core.Directory.Group.Api.UpdateRuleBasedMembersRequest;
using DirectoryPhotoRestrictionsDto = Daldalio.Adaxes.Web.App.Directory.Dto.DirectoryPhotoRestrictionsDto;

namespace Daldalio.Adaxes.Web.App.Controllers
{
   /// <summary>
   /// Each action's template is appended to this prefix, so HttpGet("photo/restrictions") becomes
   /// GET api/directoryObjects/photo/restrictions. Actions with a bare HttpGet, HttpPost, HttpPatch
   /// or HttpDelete all share the prefix itself and are told apart only by verb. Authorize and the
   /// WebInterface ConfigurationTypeRestrictFilter apply to every action.
   /// </summary>
   [Route("api/directoryObjects")]
   [Authorize]
   [ApiController]
   [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
   public class DirectoryObjectsController : MediatorApiController
   {
      /// <summary>
      /// GET on the bare prefix reads one object, and query-string values fill
      /// GetDirectoryObjectRequest.
      /// </summary>
      [HttpGet]
      public Task<DirectoryObjectDto> GetObject([FromQuery] GetDirectoryObjectRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// POST and PATCH on the bare prefix take their request from the JSON body, because
      /// ApiController infers body binding for a complex parameter that has no source attribute.
      /// </summary>
      [HttpPost]
      public Task<OperationResult> CreateObject(CreateDirectoryObjectRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      [HttpPatch]
      public Task<OperationResult> ModifyObject(ModifyDirectoryObjectRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// DELETE reads its request from the query string, because FromQuery is set explicitly.
      /// </summary>
      [HttpDelete]
      public Task<OperationResult> DeleteObject([FromQuery] DeleteDirectoryObjectRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      [HttpPost("restoreDeleted")]
      public Task<OperationResult> RestoreDeletedObject(RestoreDeletedObjectRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// Takes no input and builds a new request on each call, so the handler only ever sees a
      /// GetTopLevelDirectoryObjectsRequest with default values.
      /// </summary>
      [HttpGet("topLevel")]
      public Task<DirectoryObjectDto[]> GetTopLevelObjects()
      {
         return Mediator.Send(new GetTopLevelDirectoryObjectsRequest());
      }

      /// <summary>
      /// FromBody means the request payload travels in the POST body, not in the URL.
      /// </summary>
      [HttpPost("convertObjectDnToGuid")]
      public Task<Guid> ConvertObjectDnToGuid([FromBody] GetObjectGuidRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// GET and POST share the route search and the method name, and the verb picks the overload.
      /// GET binds SearchDirectoryObjectsLegacyRequest from the query string, while POST binds
      /// SearchDirectoryObjectsRequest from the body, and both return the same IList of
      /// DirectoryObjectDto.
      /// </summary>
      [HttpGet("search")]
      public Task<IList<DirectoryObjectDto>> SearchDirectoryObjects([FromQuery] SearchDirectoryObjectsLegacyRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      [HttpPost("search")]
      public Task<IList<DirectoryObjectDto>> SearchDirectoryObjects(SearchDirectoryObjectsRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// The route userAdvancedParameters reads settings on GET and writes them on PATCH, and the
      /// PATCH returns an OperationResult rather than the settings.
      /// </summary>
      [HttpGet("userAdvancedParameters")]
      public Task<UserAdvancedParameterSettings> GetUserAdvancedParameters([FromQuery] GetUserAdvancedParamsRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      [HttpPatch("userAdvancedParameters")]
      public Task<OperationResult> SetUserAdvancedParameters(SetUserAdvancedParamsRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      [HttpGet("photo")]
      public Task<byte[]> GetPhotoData([FromQuery] GetPhotoRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// DirectoryPhotoRestrictionsDto resolves to the App-namespace type through the using alias
      /// at the top, not to any same-named Core type.
      /// </summary>
      [HttpGet("photo/restrictions")]
      public Task<DirectoryPhotoRestrictionsDto> GetPhotoRestrictions([FromQuery] GetPhotoRestrictionsRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// An HttpPost with no template plus a Route attribute gives POST
      /// api/directoryObjects/changePassword, and resetPassword below is built the same way.
      /// </summary>
      [HttpPost]
      [Route("changePassword")]
      public Task<OperationResult> ChangePassword(ChangePasswordRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost]
      [Route("resetPassword")]
      public Task<OperationResult> ResetPassword(ResetPasswordRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("passwordUtils/generate")]
      public Task<string> GenerateForChangePassword(GeneratePasswordRestApiRequest request = null)
      {
         // A null request, as when no body is bound, is replaced by a
         // GeneratePasswordRestApiRequest with default values, so Mediator.Send never receives
         // null here.
         request ??= new GeneratePasswordRestApiRequest();
         return Mediator.Send(request);
      }

      [HttpGet("properties")]
      public Task<GetPropertyValuesResultDto> GetObjectProperties([FromQuery] GetDirectoryObjectPropertiesRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));

         return Mediator.Send(request);
      }

      /// <summary>
      /// Both m365 routes are GET reads whose requests are bound from the query string.
      /// </summary>
      [HttpGet("m365/associatedTenant")]
      public Task<GetAssociatedM365TenantResult> GetAssociatedM365Tenant([FromQuery] GetAssociatedM365TenantRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpGet("m365/licensesInfo")]
      public Task<M365LicensesInfoDto> GetM365LicenseInfo([FromQuery] GetM365LicensesInfoRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// The copy/ routes are POSTs that return data. Each returns groups, members or licenses
      /// according to its request type.
      /// </summary>
      [HttpPost("copy/getGroupMembership")]
      public Task<DirectoryGroupDto[]> GetGroupMembershipToCopy(GetGroupMembershipToCopyRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// This action has the same method name as the one above and is told apart by its parameter
      /// type and its own route, copy/getGroupMembers. It returns DirectoryObjectDto members rather
      /// than DirectoryGroupDto groups.
      /// </summary>
      [HttpPost("copy/getGroupMembers")]
      public Task<DirectoryObjectDto[]> GetGroupMembershipToCopy(GetGroupMembersToCopyRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("copy/getM365Licenses")]
      public Task<M365LicensesValueDto> GetM365LicensesToCopy(GetM365LicensesToCopyRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("resetMfa")]
      public Task<OperationResult> ResetMfa(ResetMfaRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// Status is read with a POST, so the GetResetMfaStatusRequest comes from the body rather
      /// than the URL.
      /// </summary>
      [HttpPost("resetMfa/getStatus")]
      public Task<ResetMfaStatusDto> GetMfaStatus(GetResetMfaStatusRequest request)
      {
         ExceptionHelper.ThrowIfNull(request, nameof(request));
         return Mediator.Send(request);
      }

      /// <summary>
      /// Two route attributes map both customCommand/execute and executeCustomCommand to this one
      /// action, so either URL dispatches the same request.
      /// </summary>
      [HttpPost("customCommand/execute")]
      [HttpPost("executeCustomCommand")]
      public Task<OperationResult> ExecuteCustomCommand(ExecuteCustomCommandRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// The array is typed as the base ParameterInfoDtoBase, so its elements may be of derived DTO
      /// types.
      /// </summary>
      [HttpPost("customCommand/getParams")]
      public Task<ParameterInfoDtoBase[]> GetCustomCommandParams(GetCustomCommandParamsRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// One route, groupMembers, serves three operations chosen by verb. GET lists members from a
      /// query-bound request, POST adds a member from the body, and DELETE removes one from a
      /// query-bound request.
      /// </summary>
      [HttpGet("groupMembers")]
      public Task<DirectoryObjectDto[]> GetGroupMembers([FromQuery] GetGroupMembersRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpPost("groupMembers")]
      public Task<OperationResult> AddGroupMember(AddGroupMemberRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpDelete("groupMembers")]
      public Task<OperationResult> RemoveGroupMember([FromQuery] RemoveGroupMemberRequest request)
      {
         return Mediator.Send(request);
      }

      /// <summary>
      /// Returns a plain Task, so the response carries no result body. Its status is read
      /// separately through ruleBased/updateStatus below.
      /// </summary>
      [HttpPost("groupMembers/ruleBased/update")]
      public Task UpdateRuleBasedGroupMembersNow(UpdateRuleBasedMembersRequest request)
      {
         return Mediator.Send(request);
      }

      [HttpGet("groupMembers/ruleBased/updateStatus")]
      public Task<UpdateRuleBasedMembersStatusDto> GetRuleBasedGroupUpdateMembersStatus([FromQuery] GetUpdateRuleBasedMembersStatusRequest request)
      {
         return Mediator.Send(request);
      }
   }
}
