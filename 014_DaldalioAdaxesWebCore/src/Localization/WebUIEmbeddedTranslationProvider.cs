/*
 * Registered as a single instance, this provider adds the WebUI resource set from the resource
 * assembly after the base provider's resources, and declares "de" and "fr" as its other languages.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Localization;

[ServiceRegistration(ServiceRegistrationScope.SingleInstance)]
public class WebUIEmbeddedTranslationProvider : EmbeddedTranslationProviderBase
{
    public WebUIEmbeddedTranslationProvider()
    {
    }

    protected override string[] OtherLanguages => new string[] { "de", "fr" };

    protected override void AddAssemblyResources(IList<AssemblyResources> container)
    {
        if (container == null)
        {
            throw new System.ArgumentNullException(nameof(container));
        }

        base.AddAssemblyResources(container);

        var resource = new AssemblyResources(
            EmbeddedTranslationProviderBase.GetResourceAssembly(),
            "Daldalio.Adaxes.Web.Resources.WebUI",
            null);

        container.Add(resource);
    }
}
