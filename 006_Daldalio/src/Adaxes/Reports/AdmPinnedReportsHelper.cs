/*
 * Stores a user's pinned reports as child objects of a container found under the extending object
 * of the user named by the client context's access token. Each child stores the report's ID in
 * adm-ObjectID and an XML blob in adm-SerializedData that holds a display name and optional report
 * arguments. PinReport first unpins the report, creates the container if it is missing, and writes
 * a new child through SavePinnedObject. UnpinReport deletes every child whose ID matches.
 * GetPinnedReports reads the children back through LoadPinnedObject, skips any that fail to load,
 * deletes any whose report can no longer be found, and sorts the rest by creation time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

using ReportStrings = Daldalio.Adaxes.Adsi.Resources.ReportStrings;

namespace Daldalio.Adaxes.Reports
{
	internal static class AdmPinnedReportsHelper
	{
		/// <summary>
		/// Relative name that is looked up, and created when pinning, under the extending object;
		/// every pinned-report child lives directly under it.
		/// </summary>
		private const string pinnedReportsContainerRdn = "CN=Pinned Reports";
		/// <summary>
		/// Written as the version attribute of the root element; LoadPinnedObject never reads it
		/// back.
		/// </summary>
		private const string currentXmlVersion = "1.0";

		private const string xmlAttributeDisplayName = "displayName";

		private const string xmlElementPinnedReports = "pinnedReports";
		private const string xmlElementReportArguments = "reportArguments";

		/// <summary>
		/// Returns null rather than an empty array both when the container does not exist and when
		/// no child survives loading; this path never creates the container.
		/// </summary>
		public static IAdmPinnedReport[] GetPinnedReports(ClientContext clientContext, bool pipelined) {
			var pinnedReportsContainer = GetPinnedReportsContainer(clientContext, false);
			if (pinnedReportsContainer == null)
				return null;

			var pinnedReports = new List<IAdmPinnedReport>();
			// Limits enumeration to adm-PinnedReport children, so other object classes under the
			// container are not treated as pins.
			pinnedReportsContainer.Filter = new object[] { "adm-PinnedReport" };
			foreach (IADs pinnedObjectStorage in pinnedReportsContainer)
			{
				if (pinnedObjectStorage == null)
					continue;

				var pinnedObject = new Adsi.Reports.AdmPinnedReport();
				try
				{
					LoadPinnedObject(pinnedObject, pinnedObjectStorage, clientContext, pipelined);
				}
				catch(Exception)
				{
					// On a load failure the child's path is logged and the child is kept, unlike
					// the missing-report case below, where it is deleted.
					Logger.Log(1901, pinnedObjectStorage.ADsPath);

					// Skip the current storage object
					continue;
				}


				// Skip the current storage object (and delete it) if we were unable to get Report
				if (pinnedObject.Report == null)
				{
					// A child whose report ID no longer resolves is removed with its subtree; a
					// COM error during deletion is ignored so the listing still succeeds.
					try
					{
						var pinnedObjectStorageOps = (IADsDeleteOps)pinnedObjectStorage;
						pinnedObjectStorageOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
					}
					catch (COMException) { }

					continue;
				}

				pinnedReports.Add(pinnedObject);
			}

			if (pinnedReports.Count == 0)
				return null;

			// Entries come back in creation order, earliest first.
			return pinnedReports.OrderBy(o => o.WhenCreated).ToArray();
		}

		/// <summary>
		/// Searches one level below the container for at most one adm-PinnedReport whose
		/// adm-ObjectID equals the report's ID, without loading properties; any hit means the
		/// report is pinned.
		/// </summary>
		public static bool IsPinned(IAdmObject report) {
			var pinnedReportsContainer = GetPinnedReportsContainer(report.ObjectInfo.ClientContext, false);
			if (pinnedReportsContainer == null)
				return false;

			var idGuid = new Guid(((IAdmReport)report).ReportId);

			using (var iterator = DirectorySearcherBuilder.Default(((IAdmObject)pinnedReportsContainer).ObjectInfo.Path)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.SizeLimit(1)
				.DoNotLoadProperties()
				.Criteria(Criteria.Create("adm-ObjectID", new[] { idGuid }, "adm-PinnedReport"))
				.Build().ExecuteSearch())
			{
				return iterator.MoveNext();
			}
		}

		/// <summary>
		/// Removes any earlier pin of the same report first, so pinning again leaves one entry that
		/// carries the latest display name and arguments.
		/// </summary>
		public static void PinReport(IAdmObject report, string displayName, IAdmReportArguments args) {
			if (report == null)
				throw new ArgumentNullException("report");

			UnpinReport(report);
			// Unlike the reading methods, this call creates the container when it is missing.
			var pinnedReportsContainer = GetPinnedReportsContainer(report.ObjectInfo.ClientContext, true);

			Rdn rdn;
			// The child's cn is a fresh GUID in N format (32 hex digits, no hyphens); the pinned
			// report is identified by adm-ObjectID, not by this name.
			var objectGuid = Guid.NewGuid().ToString("N");
			rdn = new Rdn("cn", objectGuid);

			var pinnedObjectStorage = (IADs)pinnedReportsContainer.Create(
				"adm-PinnedReport",
				rdn.ToString()
				);

			var pinnedObject = new Adsi.Reports.AdmPinnedReport {
				Report = (IAdmReport)report,
				DisplayName = displayName,
				ReportArguments = args,
			};
			// Create only prepares the object; it reaches the directory through the SetInfo call
			// at the end of SavePinnedObject.
			SavePinnedObject(pinnedObject, pinnedObjectStorage);
		}

		/// <summary>
		/// Does nothing when the container does not exist; otherwise it deletes each child whose ID
		/// matches, so duplicates are all removed.
		/// </summary>
		public static void UnpinReport(IAdmObject report) {
			if (report == null)
				throw new ArgumentNullException("report");

			var pinnedReportsContainer = GetPinnedReportsContainer(report.ObjectInfo.ClientContext, false);
			if (pinnedReportsContainer == null)
				return;

			var idGuid = new Guid(((IAdmReport)report).ReportId);

			pinnedReportsContainer.Filter = new object[] { "adm-PinnedReport" };
			foreach (IADs pinnedObjectStorage in pinnedReportsContainer)
			{
				if (pinnedObjectStorage == null)
					continue;

				// adm-ObjectID holds the bytes that SavePinnedObject wrote with Guid.ToByteArray,
				// so the byte-array Guid constructor restores the same value before the
				// comparison.
				var admIdValue = (byte[])pinnedObjectStorage.Get("adm-ObjectID");
				var admIdGuid = new Guid(admIdValue);
				if (admIdGuid == idGuid)
				{
					var pinnedObjectStorageOps = (IADsDeleteOps)pinnedObjectStorage;
					pinnedObjectStorageOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
				}
			}
		}

		/// <summary>
		/// Throws instead of returning null when the client context, its access token or the user
		/// is missing; the result comes from the user's non-pipelined object.
		/// </summary>
		private static IADsContainer GetExtendingObject(ClientContext clientContext, bool createIfNotExist) {
			if (clientContext == null || clientContext.AccessToken == null)
				throw new InvalidOperationException(ReportStrings.ErrorCannotGetCurrentUserNoClientContext);

			var user = clientContext.AccessToken.GetUser();
			if (user == null)
				throw new InvalidOperationException(ReportStrings.ErrorCannotGetCurrentUser);

			return (IADsContainer)((AdmObject)user.AsNonPipelined()).FetchExtendingObject(null, createIfNotExist);
		}

		/// <summary>
		/// Returns the existing container, or creates and saves a new one when createIfNotExist is
		/// true, and returns null otherwise. Only the no-such-object COM error is swallowed; any
		/// other COM error propagates.
		/// </summary>
		private static IADsContainer GetPinnedReportsContainer(ClientContext clientContext, bool createIfNotExist) {
			var extendingObject = GetExtendingObject(clientContext, createIfNotExist);
			if (extendingObject == null)
				return null;
	
			try
			{
				return (IADsContainer)extendingObject.GetObject(null, pinnedReportsContainerRdn);
			}
			catch (COMException e) {
				if (e.ErrorCode != ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT)) {
					throw;
				}
			}

			if (createIfNotExist) {
				var pinnedReportsContainer = (IADs)extendingObject.Create(
					"adm-PinnedReportContainer",
					pinnedReportsContainerRdn
					);
				// Saved at once, before any child is created under it.
				pinnedReportsContainer.SetInfo();

				return (IADsContainer)pinnedReportsContainer;
			}

			return null;
		}

		/// <summary>
		/// Resets every field first, so an early return leaves known defaults. Returns with Report
		/// null when the ID does not resolve, and GetPinnedReports treats that as a stale entry to
		/// delete.
		/// </summary>
		private static void LoadPinnedObject(Adsi.Reports.AdmPinnedReport pinnedObject, IADs objStorage, ClientContext clientContext, bool pipelined) {
			if (pinnedObject == null)
				throw new ArgumentNullException("pinnedObject");
			if (objStorage == null)
				throw new ArgumentNullException("objStorage");

			pinnedObject.DisplayName = string.Empty;
			pinnedObject.Report = null;
			pinnedObject.ReportArguments = null;
			pinnedObject.ObjectGuid = Guid.Empty.ToByteArray();
			pinnedObject.WhenCreated = DateTime.MinValue;

			byte[] admIdValue = (byte[])objStorage.Get("adm-ObjectID");
			var admIdGuid = new Guid(admIdValue);

			var searchResult = ReportQueries.FindReportById(admIdGuid.ToString("N"), false);
			if (searchResult != null) {
				pinnedObject.Report = AdmObjectBinder.BindToObject(searchResult, clientContext, pipelined) as IAdmReport;
			}
			if (pinnedObject.Report == null) {
				return;
			}

			// The blob is optional; without it, DisplayName stays empty and ReportArguments stays
			// null.
			var serializedData = AdsiHelper.GetAttributeValue<byte[]>((IAdmObject)objStorage, "adm-SerializedData", null, false);
			if (serializedData != null) {
				using (var stream = new MemoryStream(serializedData))
				{
					var settings = new XmlReaderSettings();
					settings.ValidationType = ValidationType.None;
					settings.IgnoreComments = true;
					// CheckCharacters is off on both write and read, so characters the writer let
					// through do not make reading fail.
					settings.CheckCharacters = false;

					using (var xmlReader = XmlReader.Create(stream, settings)) {
						// Without the root element the blob is ignored and the defaults set above
						// remain.
						if (xmlReader.ReadToDescendant(xmlElementPinnedReports)) {
							pinnedObject.DisplayName = XmlSerializationHelper.ReadStringAttribute(xmlReader, xmlAttributeDisplayName, null, true);

							xmlReader.ReadToFollowing(xmlElementReportArguments);
							// An empty reportArguments element, which is what the writer produces
							// when ReportArguments is null, maps back to null; otherwise the
							// arguments are parsed for this report's ID.
							if (xmlReader.IsEmptyElement) {
								pinnedObject.ReportArguments = null;
							}
							else {
								var repArgs = new AdmReportArguments(pinnedObject.Report.ReportId, clientContext);
								repArgs.ReadXml(xmlReader);
								pinnedObject.ReportArguments = repArgs;
							}
						}
					}
				}
			}

			// These directory attributes are read only after the report resolved; a stale entry
			// never reaches them.
			pinnedObject.ObjectGuid = (byte[])objStorage.Get("objectGuid");
			pinnedObject.WhenCreated = (DateTime)objStorage.Get("whenCreated");
		}

		/// <summary>
		/// Writes the report ID and the XML blob into the storage object and commits both with a
		/// single SetInfo.
		/// </summary>
		private static void SavePinnedObject(Adsi.Reports.AdmPinnedReport pinnedObject, IADs objStorage) {
			if (pinnedObject == null)
				throw new ArgumentNullException("pinnedObject");
			if (objStorage == null)
				throw new ArgumentNullException("objStorage");

			var admIdGuid = (pinnedObject.Report != null) ? new Guid(pinnedObject.Report.ReportId) : Guid.Empty;
			objStorage.Put("adm-ObjectID", admIdGuid.ToByteArray());

			using (var stream = new MemoryStream()) {
				var settings = new XmlWriterSettings();
				settings.Encoding = Encoding.UTF8;
				settings.Indent = false;
				settings.CheckCharacters = false;

				using (var xmlWriter = XmlWriter.Create(stream, settings)) {
					xmlWriter.WriteStartElement(xmlElementPinnedReports);
					XmlSerializationHelper.WriteVersionAttribute(xmlWriter, currentXmlVersion);
					xmlWriter.WriteAttributeString(xmlAttributeDisplayName, pinnedObject.DisplayName);

					xmlWriter.WriteStartElement(xmlElementReportArguments);

					// Null arguments leave reportArguments empty. Arguments that do not implement
					// IXmlSerializable throw InvalidCastException before SetInfo runs.
					if (pinnedObject.ReportArguments != null) {
						var reportArgumentsXml = pinnedObject.ReportArguments as IXmlSerializable;
						if (reportArgumentsXml == null) {
							throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportArgumentsTemplate, typeof(IXmlSerializable)));
						}

						reportArgumentsXml.WriteXml(xmlWriter);
					}
					xmlWriter.WriteEndElement();		// xmlElementReportArguments

					xmlWriter.WriteEndElement();		// xmlElementPinnedReports
				}

				// Taken after the writer is disposed, so its buffered output has been flushed into
				// the stream.
				var serializedData = stream.ToArray();

				objStorage.Put("adm-SerializedData", serializedData);
			}

			objStorage.SetInfo();
		}
	}
}
