/*
 * Creates the data provider for the scheduled reports list, but only when the request carries
 * ScheduledReportsListViewDataProviderParams; any other params give null. For a match, it first
 * registers the scheduled report column adapter factory with the request's column adapter
 * provider. It then gets a list items builder from the well-known World directory object and
 * installs ScheduledReportListItemEntityFactory, so rows become scheduled report entities. The
 * scheduled reports manager fills the builder, which is marked completed and wrapped in a plain
 * data provider. The entity factory is set before filling starts, and SetCompleted runs before
 * Result is read.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
  public class ScheduledReportsListViewDataProviderFactory : ListViewDataProviderFactory
  {
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly IScheduledReportsManager scheduledReportsManager;

    private readonly Func<IListItems, PlainListViewDataProvider> plainDataProviderCreator;
    private readonly Func<ScheduledReportsListViewColumnAdapterFactory> columnAdapterFactoryCreator;

    /// <summary>
    /// Every dependency except createDirectoryObjectParamsFactory is null-checked here; that one is
    /// passed to the base class.
    /// </summary>
    public ScheduledReportsListViewDataProviderFactory(CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory,
      IDirectoryObjectProvider objectProvider,
      IScheduledReportsManager scheduledReportsManager,
      Func<IListItems, PlainListViewDataProvider> plainDataProviderCreator,
      Func<ScheduledReportsListViewColumnAdapterFactory> columnAdapterFactoryCreator)
      : base(createDirectoryObjectParamsFactory)
    {
      if (objectProvider == null)
      {
        throw new ArgumentNullException("objectProvider");
      }

      if (scheduledReportsManager == null)
      {
        throw new ArgumentNullException("scheduledReportsManager");
      }

      if (plainDataProviderCreator == null)
      {
        throw new ArgumentNullException("plainDataProviderCreator");
      }

      if (columnAdapterFactoryCreator == null)
      {
        throw new ArgumentNullException("columnAdapterFactoryCreator");
      }

      this.objectProvider = objectProvider;
      this.scheduledReportsManager = scheduledReportsManager;
      this.plainDataProviderCreator = plainDataProviderCreator;
      this.columnAdapterFactoryCreator = columnAdapterFactoryCreator;
    }

    /// <summary>
    /// Each call builds a new list items builder, so every provider created here gets its own item
    /// list.
    /// </summary>
    public override async Task<IListViewDataProvider> CreateAsync(CreateListViewDataProviderInfo createInfo)
    {
      if (createInfo == null)
      {
        throw new ArgumentNullException("createInfo");
      }

      /* Check the provider parameters - if it's not "Scheduled" - don't take the factory responsibility */
      var providerParams = createInfo.ProviderParams as ScheduledReportsListViewDataProviderParams;
      if (providerParams == null)
      {
        return null;
      }

      /* Then register custom adapter to build the scheduled reports columns */
      createInfo.ColumnAdapterProvider.RegisterCustomColumnFactory(columnAdapterFactoryCreator());

      // The column factory is already registered when this await runs. If the lookup or any later
      // step throws, that registration stays in place.
      var wellKnownWrapper = await this.objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.World);
      // The builder factory comes from the World object's wrapper, not from an injected service.
      var listItemsBuilderFactory = wellKnownWrapper.As<IListItemsBuilderFactory>();
      var listItemsBuilder = listItemsBuilderFactory.CreateListItemsBuilder();

      /* Initialize the custom entity factory for scheduled reports */
      listItemsBuilder.CustomEntityFactory = new ScheduledReportListItemEntityFactory();

      /* Here, initialize items via a manager */
      await this.scheduledReportsManager.InitListItems(listItemsBuilder);

      /* Don't forget to call at the end! */
      listItemsBuilder.SetCompleted();

      /* Return the 'plain' (meaning "directory-independent") data provider instance */
      return plainDataProviderCreator(listItemsBuilder.Result);
    }
  }
}
