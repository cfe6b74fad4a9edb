/*
 * Keeps one process-wide set of export providers, built when the singleton is first created, and
 * looks up a provider by its name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Threading;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Export
{
    public class ExportProviderManager
    {
        private static ExportProviderManager instance;

        private ReadOnlyCollection<IExportProvider> providers;

        private ExportProviderManager()
        {
            // Providers are loaded only here, so the set does not change once the instance exists.
            providers = LoadProviders();
        }

        public static ExportProviderManager Instance
        {
            get
            {
                Contract.Ensures(Contract.Result<ExportProviderManager>() != null);

                if (instance == null)
                {
                    var newInstance = new ExportProviderManager();
                    // If two threads race here, both may build an instance, but CompareExchange
                    // stores only the first. Every caller then returns the stored instance, and
                    // the other one is dropped.
                    Interlocked.CompareExchange(ref instance, newInstance, null);
                }

                return instance;
            }
        }

        public ReadOnlyCollection<IExportProvider> Providers
        {
            get
            {
                Contract.Ensures(Contract.Result<ReadOnlyCollection<IExportProvider>>() != null);

                return providers;
            }
        }

        [Pure]
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = Constants.NullablesGone)]
        public IExportProvider FindProvider(string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            // The comparison is ordinal and case-sensitive, so "csv" does not find the provider
            // named "Csv"; null is returned when nothing matches.
            for (int index = 0; index < Providers.Count; index++)
            {
                if (StringComparer.Ordinal.Equals(Providers[index].Name, name))
                {
                    return Providers[index];
                }
            }

            return null;
        }
        
        private static ReadOnlyCollection<IExportProvider> LoadProviders()
        {

            // Registers the CSV and vCard providers in that order, and FindProvider returns the
            // first match in this order.
            var providers = new List<IExportProvider>
                {
                    new CsvExportProvider(),
                    new VCardExportProvider(),
                };

            return providers.AsReadOnly();
        }
    }
}
