/*
 * Maps a column name to a list view column adapter and caches each adapter by name,
 * case-insensitively, for the life of the provider. GetAdapter looks in the cache under a lock. A
 * missing adapter is built by CreateAdapter outside the lock, then stored, unless another thread
 * stored one first, in which case the stored one is returned. CreateAdapter tries, in order, the
 * name column, the virtual columns, the registered custom factories and finally the schema syntax
 * of the attribute. A custom factory registered later only affects names that are not cached yet.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    /// <exclude/>
    [ServiceRegistration(typeof(IListViewColumnAdapterProvider))]
    public class ListViewColumnAdapterProvider : IListViewColumnAdapterProvider
    {
        #region Private Fields

        /// <summary>
        /// Supplies the attribute syntax for names that no earlier rule in CreateAdapter claims.
        /// </summary>
        private readonly IDirectorySchemaOps schemaOps;

        /// <summary>
        /// Keys are compared case-insensitively, so "Name" and "name" share one adapter. Every read
        /// and write locks on this dictionary.
        /// </summary>
        private readonly Dictionary<string, IListViewColumnAdapter> createdAdapters =
            new Dictionary<string, IListViewColumnAdapter>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Queried in registration order. RegisterCustomColumnFactory and CreateAdapter both lock
        /// on this list.
        /// </summary>
        private readonly List<IListViewColumnAdapterFactory> customColumnsFactories =
            new List<IListViewColumnAdapterFactory>(1);

        /// <summary>
        /// The delegate arguments become the adapter's column name and then its syntax, its virtual
        /// column, or the displayAsPlainText flag of the DN adapter.
        /// </summary>
        private readonly Func<ListViewNameColumnAdapter> nameAdapterCreator;
        private readonly Func<string, SyntaxType, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator;
        private readonly Func<string, VirtualColumn, ListViewAdaxesVirtualColumnAdapter> virtualColumnAdapterCreator;
        private readonly Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator;
        private readonly Func<string, ListViewBinaryColumnAdapter> binaryColumnAdapterCreator;

        #endregion Private Fields

        // The Func parameters allow lazy creation of the adapters we depend on, which avoids circular
        // dependency errors in DI; the adapters are only created in CreateAdapter.
        public ListViewColumnAdapterProvider(
            IDirectorySchemaOps schemaOps,
            Func<ListViewNameColumnAdapter> nameAdapterCreator,
            Func<string, SyntaxType, ListViewDirectoryPropertyColumnAdapter> directoryPropertyAdapterCreator,
            Func<string, VirtualColumn, ListViewAdaxesVirtualColumnAdapter> virtualColumnAdapterCreator,
            Func<string, bool, ListViewDNColumnAdapter> dnColumnAdapterCreator,
            Func<string, ListViewBinaryColumnAdapter> binaryColumnAdapterCreator)
        {
            // Every delegate is required, so a missing one fails here rather than on first use in
            // CreateAdapter.
            if (schemaOps == null)
            {
                throw new ArgumentNullException("schemaOps");
            }
            if (nameAdapterCreator == null)
            {
                throw new ArgumentNullException("nameAdapterCreator");
            }
            if (directoryPropertyAdapterCreator == null)
            {
                throw new ArgumentNullException("directoryPropertyAdapterCreator");
            }
            if (virtualColumnAdapterCreator == null)
            {
                throw new ArgumentNullException("virtualColumnAdapterCreator");
            }
            if (dnColumnAdapterCreator == null)
            {
                throw new ArgumentNullException("dnColumnAdapterCreator");
            }
            if (binaryColumnAdapterCreator == null)
            {
                throw new ArgumentNullException("binaryColumnAdapterCreator");
            }

            this.schemaOps = schemaOps;
            this.nameAdapterCreator = nameAdapterCreator;
            this.directoryPropertyAdapterCreator = directoryPropertyAdapterCreator;
            this.virtualColumnAdapterCreator = virtualColumnAdapterCreator;
            this.dnColumnAdapterCreator = dnColumnAdapterCreator;
            this.binaryColumnAdapterCreator = binaryColumnAdapterCreator;
        }

        #region IListViewColumnAdapterProvider Members

        /// <summary>
        /// Added factories are consulted only for names that are still uncached when they are next
        /// requested.
        /// </summary>
        public void RegisterCustomColumnFactory(IListViewColumnAdapterFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            lock (this.customColumnsFactories)
            {
                this.customColumnsFactories.Add(factory);
            }
        }

        /// <summary>
        /// Returns the one adapter cached for the name, creating it on first request.
        /// </summary>
        public IListViewColumnAdapter GetAdapter(string columnName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(columnName, "columnName");

            IListViewColumnAdapter result;

            lock (this.createdAdapters)
            {
                if (this.createdAdapters.TryGetValue(columnName, out result))
                {
                    return result;
                }
            }

            // Created outside the lock so that schema lookups and factory calls do not block
            // lookups of other columns.
            result = this.CreateAdapter(columnName);

            lock (this.createdAdapters)
            {
                // Another thread may have added the same name while this one was creating. The
                // first stored instance is kept, so every caller gets the same adapter for a name.
                if (!this.createdAdapters.ContainsKey(columnName))
                {
                    this.createdAdapters.Add(columnName, result);
                }
                else
                {
                    result = this.createdAdapters[columnName];
                }
            }

            return result;
        }

        public IListViewColumnAdapter[] GetCreatedAdapters()
        {
            lock (this.createdAdapters)
            {
                // A copy is taken under the lock so callers can enumerate it while new adapters
                // are being added.
                return this.createdAdapters.Values.ToArray();
            }
        }

        #endregion IListViewColumnAdapterProvider Members

        /// <summary>
        /// Picks the adapter type for a column. The first rule that matches wins, so the order of
        /// the checks below decides precedence.
        /// </summary>
        private IListViewColumnAdapter CreateAdapter(string columnName)
        {
            // From now on, we can start creation adapters without regard of other threads or created
            // IListViewColumnAdapterProviders. In the unlikely case that several threads request creation
            // of the same adapter, each will create its own instance, while only the first one will end
            // up being returned because of the locks above.

            if (StringComparer.OrdinalIgnoreCase.Equals(columnName, "name"))
            {
                // Checked first, so no virtual column, custom factory or schema attribute named
                // "name" is ever consulted.
                return this.nameAdapterCreator();
            }

            // Virtual columns take priority over custom factories and the schema. Their declared
            // syntax selects a DN adapter (not plain text), a binary adapter, or the generic
            // virtual column adapter.
            VirtualColumn virtualColumn = VirtualColumns.Instance.GetColumn(columnName);
            if (virtualColumn != null)
            {
                if (virtualColumn.Syntax == SyntaxType.DN)
                {
                    return this.dnColumnAdapterCreator(columnName, false);
                }
                else if (virtualColumn.Syntax.IsBinaryBlob())
                {
                    return this.binaryColumnAdapterCreator(columnName);
                }
                else
                {
                    return this.virtualColumnAdapterCreator(columnName, virtualColumn);
                }
            }

            // A factory declines by returning null. The first non-null adapter wins, so when
            // factories claim the same name, registration order decides.
            lock (this.customColumnsFactories)
            {
                foreach (IListViewColumnAdapterFactory f in this.customColumnsFactories)
                {
                    IListViewColumnAdapter adapter = f.Create(columnName);
                    if (adapter != null)
                    {
                        return adapter;
                    }
                }
            }

            // Fallback for every other name. For example, a SystemDN attribute gets a DN adapter
            // with plain text set to true, and a syntax that is neither DN-like nor a binary blob
            // gets the directory property adapter with that syntax type.
            Syntax syntax = this.schemaOps.GetAttributeSyntax(columnName);
            // These DN syntaxes are shown as plain text (true), whereas DN values below stay
            // object references (false).
            if (syntax.Type == SyntaxType.SystemDN || syntax.Type == SyntaxType.MailboxDatabaseDN)
            {
                return this.dnColumnAdapterCreator(columnName, true);
            }
            else if (syntax.Type == SyntaxType.DN)
            {
                return this.dnColumnAdapterCreator(columnName, false);
            }
            else if (syntax.Type.IsBinaryBlob())
            {
                return this.binaryColumnAdapterCreator(columnName);
            }
            else
            {
                return this.directoryPropertyAdapterCreator(columnName, syntax.Type);
            }
        }
    }
}
