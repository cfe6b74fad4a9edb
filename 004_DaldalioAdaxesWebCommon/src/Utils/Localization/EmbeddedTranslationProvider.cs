/*
 * Adds German and French as further languages, and registers the web UI resource set from the
 * resource assembly after the base provider's resources.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public class EmbeddedTranslationProvider : EmbeddedTranslationProviderBase
    {
        protected override string[] OtherLanguages => new[] { "de", "fr" };

        protected override void AddAssemblyResources(IList<AssemblyResources> container)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));

            // Base resources go in first, so the web UI set follows them in the container.
            base.AddAssemblyResources(container);

            var webUiResources = new AssemblyResources(
                GetResourceAssembly(), "Daldalio.Adaxes.Web.Resources.WebUI", null);
            container.Add(webUiResources);
        }
    }
}
