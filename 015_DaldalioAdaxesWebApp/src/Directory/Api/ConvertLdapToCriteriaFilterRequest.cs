using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
   /// <summary>
   /// A mediator request for converting an ldap filter to a search criteria filter object.
   /// </summary>
   public class ConvertLdapToCriteriaFilterRequest : IRequest<SearchCriteriaFilterDto>
   {
      /// <summary>
      /// Set once in the constructor and never null afterwards.
      /// </summary>
      private string ldapFilter;

      /// <summary>
      /// Constructs a request instance.
      /// </summary>
      /// <param name="ldapFilter">Non-null ldap filter</param>
      public ConvertLdapToCriteriaFilterRequest(string ldapFilter)
      {
         // Json.NET binds the "ldapFilter" body property to this constructor parameter. If the
         // property is absent, the value is null and this throws during deserialization. An empty
         // string is accepted.
         ExceptionHelper.ThrowIfNull(ldapFilter, "ldapFilter");

         this.ldapFilter = ldapFilter;
      }

      /// <summary>
      /// Gets an ldap filter.
      /// </summary>
      public string LdapFilter
      {
         get { return ldapFilter; }
      }
   }

   /// <summary>
   /// A handler that handles <see cref="ConvertLdapToCriteriaFilterRequest"/> requests.
   /// </summary>
   [ServiceRegistration(typeof(IRequestHandler<ConvertLdapToCriteriaFilterRequest, SearchCriteriaFilterDto>))]
   public class ConvertLdapToCriteriaFilterRequestHandler : IRequestHandler<ConvertLdapToCriteriaFilterRequest, SearchCriteriaFilterDto>
   {
      private IPropertySearchCriterionConvert criterionConvert;

      /// <summary>
      /// Constructs a convert request instance.
      /// </summary>
      /// <param name="criterionConvert">Non-null criterion convert</param>
      public ConvertLdapToCriteriaFilterRequestHandler(IPropertySearchCriterionConvert criterionConvert)
      {
         ExceptionHelper.ThrowIfNull(criterionConvert, "criterionConvert");

         this.criterionConvert = criterionConvert;
      }

      /// <summary>
      /// Handles a command request message.
      /// </summary>
      /// <param name="request">Non-null request</param>
      /// <param name="cancellationToken">Cancellation token. Currently it is not used by the service.</param>
      /// <returns>A task for the message handling</returns>
      public Task<SearchCriteriaFilterDto> Handle(ConvertLdapToCriteriaFilterRequest request, CancellationToken cancellationToken)
      {
         ExceptionHelper.ThrowIfNull(request, "request");

         // Runs synchronously, so converter exceptions escape Handle directly instead of faulting
         // the task. The cancellation token is not consulted.
         return Task.FromResult(this.criterionConvert.ConvertFromLdapFilter(request.LdapFilter));
      }
   }
}
