/*
 * Collects the directory objects behind the processed grid rows whose type the chosen export
 * provider accepts. It exports them through that provider into an in-memory file, caches the file,
 * and returns a send-file handler URL carrying the cache key. Prepare must run before ProcessRow,
 * because it creates the lists and the sorted type array that ProcessRow reads. Finish then
 * consumes both lists. Rows that are not directory rows, or whose type is unsupported, are named
 * in a warning. If no rows remain, an error is recorded and Finish returns null.
 */
namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    
    using Daldalio.Adaxes.Web.Export;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents operation executor for export objects.
    /// </summary>
    public class ExportObjectOperationExecutor : CacheEnabledOperationExecutor
    {
        #region Constants and Fields

        /// <summary>
        /// The selected provider.
        /// </summary>
        private IExportProvider selectedProvider;

        /// <summary>
        /// The supported types of selected provider.
        /// </summary>
        private string[] selectedProviderSupportedTypes;

        /// <summary>
        /// The object names that not allowed to export.
        /// </summary>
        private List<string> incompatibleObjectNames;

        /// <summary>
        /// The exporting objects.
        /// </summary>
        private List<DirectoryObjectInfo> exportObjects;

        /// <summary>
        /// The redirect handler URL.
        /// </summary>
        private string sendFileHandlerUrl;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportObjectOperationExecutor"/> class.
        /// </summary>
        /// <param name="selectedProvider">The selected provider.</param>
        /// <param name="sendFileHandlerUrl">The send file handler URL.</param>
        public ExportObjectOperationExecutor(IExportProvider selectedProvider, string sendFileHandlerUrl)
        {
            if (selectedProvider == null)
            {
                throw new ArgumentNullException("selectedProvider");
            }

            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(sendFileHandlerUrl, "sendFileHandlerUrl");

            this.selectedProvider = selectedProvider;
            this.sendFileHandlerUrl = sendFileHandlerUrl;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether need to cancel executing operation executor on next page.
        /// </summary>
        public override bool ContinueIfOperationLeft
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a message that will be displayed on the progress page during processing the row data items.
        /// </summary>
        public override string StatusMessage
        {
            get { return Strings.LoadingSelectedObjects; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// The get required field names.
        /// </summary>
        /// <returns>Returns a collection of names of the fields.</returns>
        public override ICollection<string> GetRequiredFieldNames()
        {
            // Only visible columns contribute fields, and base.GetRequiredFieldNames is not
            // consulted. The case-insensitive set merges fields shared by several columns, and a
            // column returning null is skipped.
            HashSet<string> fields = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            IList<string> requiredFields;
            foreach (IGridViewColumn column in this.View.Columns)
            {
                if (column.Visible)
                {
                    requiredFields = column.GetRequiredFieldNames();
                    if (requiredFields != null)
                    {
                        fields.UnionWith(requiredFields);
                    }
                }
            }

            return fields;
        }

        /// <summary>
        /// The prepare.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        public override void Prepare(IGridView gridView)
        {
            base.Prepare(gridView);

            this.incompatibleObjectNames = new List<string>();

            // An empty supported-type list is stored as null, which ProcessRow treats as accepting
            // every type.
            if (this.selectedProvider.SupportedObjectTypes.Count == 0)
            {
                this.selectedProviderSupportedTypes = null;
            }
            else
            {
                // The array is sorted with OrdinalIgnoreCase because ProcessRow's BinarySearch
                // needs the same comparer to work. For example, {"user","Group"} sorts to
                // {"Group","user"}, and a row of type "group" is then found at index 0.
                this.selectedProviderSupportedTypes = new string[this.selectedProvider.SupportedObjectTypes.Count];
                this.selectedProvider.SupportedObjectTypes.CopyTo(this.selectedProviderSupportedTypes, 0);
                System.Array.Sort(this.selectedProviderSupportedTypes, System.StringComparer.OrdinalIgnoreCase);
            }

            // Both lists are recreated on every Prepare, so results from an earlier run do not
            // carry over.
            this.exportObjects = new List<DirectoryObjectInfo>();
        }

        /// <summary>
        /// The process row.
        /// </summary>
        /// <param name="rowDataItem">The row data item.</param>
        public override void ProcessRow(GridViewRowDataItem rowDataItem)
        {
            if (rowDataItem == null)
            {
                throw new ArgumentNullException("rowDataItem");
            }

            DirectoryGridViewRowDataItem directoryRowDataItem = rowDataItem as DirectoryGridViewRowDataItem;
            if (directoryRowDataItem == null)
            {
                // A row without a DirectoryObjectInfo has nothing to export, so only its name is
                // recorded for the warning.
                this.incompatibleObjectNames.Add(rowDataItem.Name);
                return;
            }

            // A negative BinarySearch result means the row's type is not among the provider's
            // supported types.
            if (this.selectedProviderSupportedTypes != null &&
                System.Array.BinarySearch(this.selectedProviderSupportedTypes, directoryRowDataItem.Type, System.StringComparer.OrdinalIgnoreCase) < 0)
            {
                this.incompatibleObjectNames.Add(directoryRowDataItem.Name);
                return;
            }

            // Accepted objects keep the order in which rows were processed.
            this.exportObjects.Add(directoryRowDataItem.DirectoryObject);
        }

        /// <summary>
        /// The finish.
        /// </summary>
        /// <returns>
        /// The return value depends on the concrete implementation of this method.
        /// </returns>
        public override object Finish()
        {
            string result = null;

            // When nothing can be exported, the error names the provider's Title, no file is built
            // or cached, and result stays null.
            if (this.exportObjects.Count == 0)
            {
                string errorMessage = string.Format(
                    CultureInfo.CurrentCulture, Strings.NoneObjectsCanBeExportedTemplate, this.selectedProvider.Title);
                OperationResult error = new OperationResult(errorMessage, OperationResultType.Error);
                this.OperationResults.Add(error);
            }
            else
            {
                OperationResult warning;
                // The warning is added only when some rows were rejected while at least one was
                // accepted.
                if (this.incompatibleObjectNames.Count > 0)
                {
                    warning = this.GenerateIncompatibleObjectsOperationResult();
                    this.OperationResults.Add(warning);
                }

                List<string> exportFieldNames = new List<string>();
                string exportFieldName;
                // Export fields follow the visible column order; columns with a null
                // ExportFieldName are left out of the file.
                foreach (IGridViewColumn column in this.View.Columns)
                {
                    if (column.Visible)
                    {
                        exportFieldName = column.ExportFieldName;
                        if (exportFieldName != null)
                        {
                            exportFieldNames.Add(exportFieldName);
                        }
                    }
                }

                ExportDataRecordCollection records = new ExportDataRecordCollection(exportFieldNames, this.exportObjects);

                string filename = ExportUtils.BuildExportFileName(Strings.Untitled, this.selectedProvider.Extension);
                string contentType = this.selectedProvider.ContentType;
                byte[] content;
                // The provider writes the whole file into memory, and ToArray takes the bytes
                // before the stream is disposed.
                using (MemoryStream stream = new MemoryStream())
                {
                    this.selectedProvider.Export(records, stream, View.Context);
                    content = stream.ToArray();
                }

                Daldalio.Adaxes.Web.Utils.FileInfo fileInfo = new Daldalio.Adaxes.Web.Utils.FileInfo(filename, contentType, content);
                // The cached file is reached later through this key, which is added to the handler
                // URL as the "key" parameter.
                string key = this.SaveValueInCache(fileInfo);

                result = UrlBuilder.BuildUrl(this.sendFileHandlerUrl, "key", key);
            }

            // base.Finish runs in both branches after all results are added; its return value is
            // ignored in favour of the URL or null.
            base.Finish();

            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The generate incompatible objects operation result.
        /// </summary>
        /// <returns>
        /// The result.
        /// </returns>
        private OperationResult GenerateIncompatibleObjectsOperationResult()
        {
            // Finish only calls this with a non-empty list, so the null return is not reached from
            // there.
            if (this.incompatibleObjectNames.Count == 0)
            {
                return null;
            }

            OperationResult result = new OperationResult(
                string.Format(CultureInfo.CurrentCulture, Strings.SomeObjectsCanNotBeExportedTemplate, this.selectedProvider.Title),
                OperationResultType.Warning);

            string additionalMessage;
            // A single name uses its own template, without the quotes added in the other branch.
            if (this.incompatibleObjectNames.Count == 1)
            {
                additionalMessage = string.Format(CultureInfo.CurrentCulture, Strings.ObjectWillNotExportedTemplate, this.incompatibleObjectNames[0]);
            }
            else
            {
                // For the names A, B, C, the loop covers only A and B, and puts a comma after A
                // because 0 < Count - 2. This builds "'A', 'B'", and lastObjectName becomes "'C'".
                // With two names, the loop emits just "'A'" and no comma.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < this.incompatibleObjectNames.Count - 1; i++)
                {
                    sb.Append('\'');
                    sb.Append(this.incompatibleObjectNames[i]);
                    sb.Append('\'');
                    if (i < this.incompatibleObjectNames.Count - 2)
                    {
                        sb.Append(", ");
                    }
                }

                string lastObjectName = "'" + this.incompatibleObjectNames[this.incompatibleObjectNames.Count - 1] +
                                        "'";

                additionalMessage = string.Format(CultureInfo.InvariantCulture, Strings.ObjectsWillNotExported, sb, lastObjectName);
            }

            // The detailed name list is attached as an information message inside the warning
            // rather than in its main text.
            result.InnerMessages.Add(new Message(MessageType.Information, additionalMessage));
            return result;
        }
        #endregion
    }
}
