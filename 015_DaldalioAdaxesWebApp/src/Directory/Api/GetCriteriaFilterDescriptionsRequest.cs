using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search.Criteria;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
   /// <summary>
   /// A mediator request for getting descriptions for search criteria filters.
   /// </summary>
   public class GetCriteriaFilterDescriptionsRequest : IRequest<string[][]>
   {
      /// <summary>
      /// Never null after construction; individual elements may still be null.
      /// </summary>
      private SearchCriteriaFilterDto[] criteriaFilters;

      /// <summary>
      /// Constructs a request instance.
      /// </summary>
      /// <param name="criteriaFilters">Non-null list of criteria filters</param>
      public GetCriteriaFilterDescriptionsRequest(SearchCriteriaFilterDto[] criteriaFilters)
      {
         // A body without "criteriaFilters" reaches this constructor with null and is rejected
         // here; an empty array is allowed.
         ExceptionHelper.ThrowIfNull(criteriaFilters, "criteriaFilters");

         this.criteriaFilters = criteriaFilters;
      }

      /// <summary>
      /// Gets an array of criteria filters.
      /// </summary>
      public SearchCriteriaFilterDto[] CriteriaFilters
      {
         get { return criteriaFilters; }
      }
   }

   /// <summary>
   /// A handler that handles <see cref="GetCriteriaFilterDescriptionsRequest"/> requests.
   /// </summary>
   [ServiceRegistration(typeof(IRequestHandler<GetCriteriaFilterDescriptionsRequest, string[][]>))]
   public class GetCriteriaFilterDescriptionsRequestHandler : IRequestHandler<GetCriteriaFilterDescriptionsRequest, string[][]>
   {
      private IPropertySearchCriterionConvert criterionConvert;

      /// <summary>
      /// Constructs a convert request instance.
      /// </summary>
      /// <param name="criterionConvert">Non-null criterion convert</param>
      public GetCriteriaFilterDescriptionsRequestHandler(IPropertySearchCriterionConvert criterionConvert)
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
      public Task<string[][]> Handle(GetCriteriaFilterDescriptionsRequest request, CancellationToken cancellationToken)
      {
         ExceptionHelper.ThrowIfNull(request, "request");

         int criteriaCnt = request.CriteriaFilters.Length;
         // Index-aligned with the input: descriptions[i] belongs to CriteriaFilters[i]. Empty
         // input gives an empty outer array.
         string[][] descriptions = new string[criteriaCnt][];

         // We just iterate over all the filters and build descriptions, regardless of what filters are supplied.
         for (int i = 0; i < criteriaCnt; ++i)
         {
            // Each filter is described on its own; elements are passed to the converter as-is,
            // including null ones.
            descriptions[i] = this.criterionConvert.GetCriteriaFilterDescriptions(request.CriteriaFilters[i]);
         }

         return Task.FromResult(descriptions);
      }
   }
}
