/*
 * Exports the selected directory objects with the chosen provider into an in-memory file. The file
 * is put in the cache, and a download URL carrying the cache key is returned. Prepare resets
 * per-run state and sorts the provider's supported types for binary search. ProcessRow sorts each
 * row into the export list or the list of incompatible names. Finish then reports an error when
 * nothing can be exported. Otherwise it adds a warning listing the skipped objects, runs the
 * export and builds the URL. The requested fields are those of the visible columns, minus a few
 * excluded names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class ExportObjectOperationExecutor : CacheEnabledOperationExecutor
	{
		/// <summary>
		/// Removed from the requested fields even when a visible column asks for them.
		/// </summary>
		private static readonly string[] fieldsMustNotBeExported =
			new[]
			{
				"objectGuid",
				"adm-Enabled",
				"userAccountControl"
			};

		private IExportProvider selectedProvider;
		private string[] selectedProviderSupportedTypes;
		private List<string> incompatibleObjectNames;
		private List<DirectoryObjectInfo> exportObjects;
		private string sendFileHandlerUrl;

		public ExportObjectOperationExecutor(IExportProvider selectedProvider, string sendFileHandlerUrl)
		{
			if (selectedProvider == null)
			{
				throw new ArgumentNullException("selectedProvider");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(sendFileHandlerUrl, "sendFileHandlerUrl");

			this.selectedProvider = selectedProvider;
			this.sendFileHandlerUrl = sendFileHandlerUrl;
		}

		public override bool ContinueIfOperationLeft
		{
			get { return false; }
		}

		public override string StatusMessage
		{
			get { return CommonStrings.LoadingSelectedObjects; }
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			// Case-insensitive and unique, so a field needed by several columns is requested once.
			var res = new UniqueItemCollection<string>(StringComparer.OrdinalIgnoreCase);
			foreach (IGridViewColumn column in View.Columns)
			{
				if (column.Visible)
				{
					res.AddRange(column.GetRequiredFieldNames());
				}
			}
			foreach (string fieldName in fieldsMustNotBeExported)
			{
				if (res.Contains(fieldName))
				{
					res.Remove(fieldName);
				}
			}
			return res;
		}

		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);

			incompatibleObjectNames = new List<string>();
			// An empty list of supported types leaves the array null, and ProcessRow then accepts
			// every directory type.
			if (selectedProvider.SupportedObjectTypes.Count == 0)
			{
				selectedProviderSupportedTypes = null;
			}
			else
			{
				selectedProviderSupportedTypes = new string[selectedProvider.SupportedObjectTypes.Count];
				selectedProvider.SupportedObjectTypes.CopyTo(selectedProviderSupportedTypes, 0);
				// Sorting with the same comparer that BinarySearch uses is required for the lookup
				// to give correct results.
				Array.Sort(selectedProviderSupportedTypes, StringComparer.OrdinalIgnoreCase);
			}
			exportObjects = new List<DirectoryObjectInfo>();
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}

			GridViewObjectRowDataItem objItem = rowDataItem as GridViewObjectRowDataItem;
			if (objItem == null)
			{
				return;
			}

			DirectoryGridViewRowDataItem dirObject = rowDataItem as DirectoryGridViewRowDataItem;
			if (dirObject == null)
			{
				// Non-directory object rows are recorded as incompatible; rows that are not object
				// rows are ignored silently.
				incompatibleObjectNames.Add(objItem.Name);
				return;
			}

			// A negative result means the type is not in the sorted list.
			if (selectedProviderSupportedTypes != null &&
				Array.BinarySearch(selectedProviderSupportedTypes, dirObject.DirectoryObjectType, StringComparer.OrdinalIgnoreCase) < 0)
			{
				incompatibleObjectNames.Add(objItem.Name);
				return;
			}

			exportObjects.Add(dirObject.DirectoryObject);
		}

		public override object Finish()
		{
			string url = null;

			if (exportObjects.Count == 0)
			{
				// With nothing to export, the only result is an error and the returned URL stays
				// null.
				string errorStr = string.Format(CultureInfo.CurrentCulture,
					CommonStrings.NoneObjectsCanBeExportedTemplate, selectedProvider.Title);
				var res = new OperationResult(errorStr, OperationResultType.Error);
				OperationResults.Add(res);
			}
			else
			{
				if (incompatibleObjectNames.Count > 0)
				{
					OperationResult incompObjsRes =
						GenerateIncompatibleObjectsOperationResult();
					OperationResults.Add(incompObjsRes);
				}

				string exportFileName = ExportUtils.BuildExportFileName(
					CommonStrings.Untitled, selectedProvider.Extension);
				string contentType = selectedProvider.ContentType;

				// export
				byte[] dataToTransfer;
				// The stream is disposed in finally even if Export throws; ToArray copies the
				// bytes out before disposal.
				var memStream = new System.IO.MemoryStream();
				try
				{
					selectedProvider.Export(exportObjects, memStream);
					dataToTransfer = memStream.ToArray();
				}
				finally
				{
					if (memStream != null)
					{
						memStream.Dispose();
					}
				}

				// send "file" URL to client through cache
				var dataFileInfo = new FileInfo(exportFileName, contentType, dataToTransfer);
				// The cache key becomes the "key" query parameter of the file handler URL.
				string cacheKey = SaveValueInCache(dataFileInfo);
				url = UrlBuilder.BuildUrl(sendFileHandlerUrl, "key", cacheKey);
			}

			base.Finish();
			return url;
		}

		private OperationResult GenerateIncompatibleObjectsOperationResult()
		{
			if (incompatibleObjectNames.Count == 0)
			{
				return null;
			}

			string message = string.Format(CultureInfo.CurrentCulture,
				CommonStrings.SomeObjectsCanNotBeExportedTemplate, selectedProvider.Title);
			var res = new OperationResult(message, OperationResultType.Warning);

			string subMessage;
			if (incompatibleObjectNames.Count == 1)
			{
				subMessage = string.Format(CultureInfo.CurrentCulture,
					CommonStrings.ObjectWillNotExportedTemplate, incompatibleObjectNames[0]);
			}
			else
			{
				var objectsList = new StringBuilder();
				// Builds all names but the last, quoted and comma-separated. For A, B, C this
				// gives "'A', 'B'" with lastObject "'C'"; for two names the list is just "'A'".
				for (int i = 0; i < incompatibleObjectNames.Count - 1; i++)
				{
					objectsList.Append('\'');
					objectsList.Append(incompatibleObjectNames[i]);
					objectsList.Append('\'');
					if (i < incompatibleObjectNames.Count - 2)
					{
						objectsList.Append(", ");
					}
				}
				string lastObject = "'" + incompatibleObjectNames[incompatibleObjectNames.Count - 1] + "'";

				subMessage = string.Format(CultureInfo.InvariantCulture,
					CommonStrings.ObjectsWillNotExported, objectsList, lastObject);
			}
			res.InnerMessages.Add(new Message(MessageType.Information, subMessage));

			return res;
		}
	}
}
