namespace Daldalio.Adaxes.Web.Export
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Web.Common;

	/// <summary>
	/// Provides helper methods for exporting data.
	/// </summary>
	static class ExportUtils
	{
		public static byte[] Export(IHttpContext httpContext, IExportProvider provider, ICollection<string> objectPaths, IList<string> propertiesToExport)
		{
			// Every search result is reached through the current request context.
			ICollection<DirectoryObjectInfo> searchedObjects = DirectoryObjectSearcher.SearchObjects(objectPaths, propertiesToExport, null, httpContext);
			ICollection<DirectoryObjectInfo> objects;

			// With a property list, each object is copied with only the requested properties, in
			// list order; a null list keeps the objects as found.
			if (propertiesToExport != null)
			{
				objects = new List<DirectoryObjectInfo>();
				DirectoryObjectInfo new_o;
				foreach (DirectoryObjectInfo o in searchedObjects)
				{
					new_o = new DirectoryObjectInfo(o.Path, o.ObjectType, o.Disabled);
					foreach(string p in propertiesToExport)
					{
						new_o[p] = o[p];
					}

					objects.Add(new_o);
				}
			}
			else
			{
				objects = searchedObjects;
			}

			ExportDataRecordCollection records = new ExportDataRecordCollection(propertiesToExport, objects);

			using (MemoryStream stream = new MemoryStream())
			{
				// The provider writes the whole export into memory, so the array size matches the
				// full output.
				provider.Export(records, stream, httpContext);
				
				byte[] data = stream.ToArray();

				return data;
			}
		}

		/// <summary>
		/// Builds the name of the export file.
		/// </summary>
		/// <param name="mainPart">The main part of the filename.</param>
		/// <param name="extension">The extention for the file.</param>
		/// <returns><paramref name="mainPart"/> appended with '_' (underscore) and the system date and '.' (dot) and <paramref name="extension"/>.</returns>
		public static string BuildExportFileName(string mainPart, string extension)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(mainPart);
			builder.Append("_");

			// format the system date so that it will look like: <Year>-<Month>-<Day>_<Hour>-<Minute>
			DateTime now = DateTime.Now;
			// Parts are not zero-padded: 5 March 2024 at 09:07 gives "2024-3-5_9-7".
			builder.Append(now.Year.ToString(CultureInfo.InvariantCulture)); builder.Append("-");
			builder.Append(now.Month.ToString(CultureInfo.InvariantCulture)); builder.Append("-");
			builder.Append(now.Day.ToString(CultureInfo.InvariantCulture)); builder.Append("_");
			builder.Append(now.Hour.ToString(CultureInfo.InvariantCulture)); builder.Append("-");
			builder.Append(now.Minute.ToString(CultureInfo.InvariantCulture)); builder.Append(".");
			builder.Append(extension);

			return builder.ToString();
		}
	}
}
