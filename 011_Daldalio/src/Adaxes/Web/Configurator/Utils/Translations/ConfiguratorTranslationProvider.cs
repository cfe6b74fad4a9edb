/*
 * A single-instance translation provider that adds German to the default language. After the base
 * resources, it registers two embedded resource sets: configurator texts with keys prefixed
 * "Config." and Web UI configuration texts with no prefix.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.Utils.Translations
{
  [ServiceRegistration(ServiceRegistrationScope.SingleInstance)]
  public class ConfiguratorTranslationProvider : EmbeddedTranslationProviderBase
  {
    private const string keyPrefix = "Config.";
    protected override string[] OtherLanguages => ["de"];

    protected override void AddAssemblyResources(IList<AssemblyResources> container)
    {
      if (container == null)
        throw new ArgumentNullException(nameof(container));

      base.AddAssemblyResources(container);
      // The prefix keeps configurator keys apart, so "Title" becomes "Config.Title".
      container.Add(new AssemblyResources(GetResourceAssembly(), "Daldalio.Adaxes.Web.Resources.Configurator", keyPrefix));
      container.Add(new AssemblyResources(GetResourceAssembly(), "Daldalio.Adaxes.Web.Resources.WebUI.Configuration", null));
    }
  }
}
