using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using System;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
  // It is used to convert configuration of IAdmRestApiClientApplication to
  // WebUIConfigurationSnapshot, so it could be sent to REST API using
  // existing Web UI configuration translator (which does not know anything about REST API).
  
  /// <inheritdoc />
  [ServiceRegistration(typeof(IRestApiClientApplication))]
  public class RestApiClientApplication :
    DirectoryObject<IAdmRestApiClientApplication>, IRestApiClientApplication
  {
    private IEmbeddedTranslationProvider embeddedTranslationProvider;
    private IConfigurationConverterFactory converterFactory;

    public RestApiClientApplication(IAdmTop adaptee,
      AdmTopAdapterContext context,
      IEmbeddedTranslationProvider embeddedTranslationProvider,
      IConfigurationConverterFactory converterFactory)
      : base(adaptee, context)
    {
      if (embeddedTranslationProvider == null)
        throw new ArgumentNullException("embeddedTranslationProvider");
      if (converterFactory == null)
        throw new ArgumentNullException("converterFactory");

      this.embeddedTranslationProvider = embeddedTranslationProvider;
      this.converterFactory = converterFactory;
    }

    // Converts REST API client application to Web UI configuration snapshot.
    /// <inheritdoc />
    public WebUIConfigurationSnapshot ReadSnapshot()
    {
      var configParams = new WebUITypeConfigurationParameters
      {
        Name = "<REST API>",
        Enabled = true
      };

      var converters = converterFactory.CreateRestApiConfigurationConverters();

      // Each converter fills in only its own part of configParams, so the order of the converters
      // does not matter here.
      foreach (var converter in converters)
        converter.ConvertFromAdmConfiguration(Adaptee, configParams);

      TranslationCollection builtinTranslations = embeddedTranslationProvider.GetEmbeddedTranslations();

      // The client application has no Web UI configuration object of its own, so the snapshot is
      // created with an empty id.
      var snapshot = new WebUITypeConfigurationSnapshot(
        Guid.Empty, configParams, builtinTranslations, null);

      return snapshot;
    }
  }
}
