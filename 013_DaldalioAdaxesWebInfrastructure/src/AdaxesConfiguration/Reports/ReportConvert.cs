/*
 * Converts between ADSI report objects and web DTOs. It builds ReportInfoDto values from directory
 * search results or from report objects, each carrying a UsnChanged hash of the report
 * configuration id. Scope and argument conversions obtain the service context from the lazily
 * created Adaxes service and delegate to ReportDtoConverter or ReportScopeDto.Create. Column name
 * conversions are delegated straight to ReportDtoConverter.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Models.Utils;
using System.Linq;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    /// <summary>
    /// Contain logic to convert between Adms.NET objects representing reports and our <see cref="ReportConvert"/>.
    /// </summary>
    [ServiceRegistration(typeof(IReportConvert))]
    public class ReportConvert :
        IReportConvert
    {
        //--- Fields 

        private readonly Lazy<IAdaxesService> adaxesService;

        //--- Constructors 

        /// <summary>
        /// Creates an instance of <see cref="ReportConvert"/>.
        /// </summary>
        /// <param name="adaxesService">Encapsulate logic to work with the Adaxes service.</param>
        public ReportConvert(Lazy<IAdaxesService> adaxesService)
        {
            // The Lazy wrapper means the Adaxes service is created only when a scope or argument
            // conversion first needs the service context.
            this.adaxesService = adaxesService;
        }

        //--- Methods 

        /// <inheritdoc/>
        public ReportInfoDto CreateReportInfo(AdmSearchResult searchResult)
        {
            // A null result is rejected, but a result without an object id is not an error: it
            // yields null, so callers must handle missing entries.
            if (searchResult is null)
            {
                throw new ArgumentNullException(nameof(searchResult));
            }

            var properties = searchResult.Properties;
            if (!properties.Contains("adm-ObjectID"))
            {
                return null;
            }

            byte[] objectId = (byte[])properties["adm-ObjectID"].Value;
            var id = new Guid(objectId);
            string name = searchResult.Name;

            // Consider everything other than DS_ENABLED == FALSE as enabled
            // So if property value wasn't retrieved, consider the report as enabled
            bool disabled = false;
            // The report counts as disabled only when adm-Enabled was retrieved and is false. For
            // example, a search that did not request this property lists every report as enabled.
            if (properties.Contains("adm-Enabled"))
            {
                disabled = !((bool)properties["adm-Enabled"].Value);
            }

            byte[] reportConfigurationId = null;
            if (properties.Contains("adm-ReportConfigurationId"))
            {
                reportConfigurationId = (byte[])properties["adm-ReportConfigurationId"].Value;
            }
            // A missing configuration id gives 0 rather than an error.
            int usnChanged = CalculateUsnChanged(reportConfigurationId);

            return new ReportInfoDto(id, name, disabled, usnChanged);
        }

        /// <inheritdoc/>
        public ReportInfoDto CreateReportInfo(IAdmReport rawReport, ADM_REPORTCHARTTYPE_ENUM? chartType)
        {
            if (rawReport == null)
            {
                throw new ArgumentNullException(nameof(rawReport));
            }

            var id = new Guid(rawReport.ReportId);
            string name = rawReport.ReportName;

            bool disabled = rawReport.Disabled;

            byte[] reportConfigurationId;
            // Any failure reading the configuration id is swallowed and treated as absent, so the
            // UsnChanged value becomes 0 instead of the whole conversion failing.
            try
            {
                reportConfigurationId = (byte[])rawReport.Get("adm-ReportConfigurationId");
            }
            catch (Exception)
            {
                reportConfigurationId = null;
            }
            int usnChanged = CalculateUsnChanged(reportConfigurationId);

            return new ReportInfoDto(id, name, disabled, usnChanged, chartType);
        }

        /// <inheritdoc/>
        public ReportScopeDto FromRawScope(IAdmReportScope rawScope, bool valueRefsAllowed)
        {
            // The Adaxes service must expose its raw IAdmService through IRawAdapteeProvider, and
            // that object must also be an IAdmServiceContext; if either cast fails, an
            // InvalidCastException is thrown.
            var serviceContext = (IAdmServiceContext)((IRawAdapteeProvider<IAdmService>)adaxesService.Value).Adaptee;
            return ReportScopeDto.Create(rawScope, valueRefsAllowed, serviceContext);
        }

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Security", "CA2100", Justification = "Actually pass a lot of type to method with reflection")]
        public ReportArgumentsDto FromRawArguments(IAdmReportArguments rawArguments, bool valueRefsAllowed)
        {
            var serviceContext = (IAdmServiceContext)((IRawAdapteeProvider<IAdmService>)adaxesService.Value).Adaptee;
            return ReportDtoConverter.ToDto(rawArguments, valueRefsAllowed, serviceContext);
        }

        /// <inheritdoc/>
        public IAdmReportArguments ToRawArguments(ReportArgumentsDto arguments, IReportConfiguration configuration)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // The configuration must implement IRawAdapteeProvider<IAdmReportConfiguration>, since
            // its raw ADSI object is needed to rebuild the arguments.
            var adsiConfiguration = ((IRawAdapteeProvider<IAdmReportConfiguration>)configuration).Adaptee;
            var serviceContext = (IAdmServiceContext)((IRawAdapteeProvider<IAdmService>)adaxesService.Value).Adaptee;

            return ReportDtoConverter.FromDto(arguments, adsiConfiguration, serviceContext);
        }

        /// <inheritdoc/>
        [SuppressMessage("Microsoft.Maintainability", "CA1502", Justification = "Code generated for ADM object properties")]
        public string ToColumnName(object column)
        {
            return ReportDtoConverter.ToDtoColumnName(column);
        }

        /// <inheritdoc/>
        public string[] ToColumnNames(object[] columns)
        {
            return ReportDtoConverter.ToDtoColumnNames(columns);
        }

        /// <summary>
        /// Returns 0 for a null id and otherwise the Fnv32 hash of its bytes, the same hash
        /// ReportConfiguration.ToDto uses for its tag.
        /// </summary>
        private static int CalculateUsnChanged(byte[] configurationId)
        {
            if (configurationId == null)
            {
                return 0;
            }

            return Daldalio.Adaxes.Utils.Fnv32.GetHash(configurationId);
        }
    }
}
