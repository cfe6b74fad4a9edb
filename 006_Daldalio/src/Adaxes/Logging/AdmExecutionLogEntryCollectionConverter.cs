/*
 * Turns one record column holding a serialized execution log into an
 * AdmExecutionLogEntryCollection. A DBNull column yields an empty collection.
 */
using System;
using System.Data;
using System.IO;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Logging
{
	internal class AdmExecutionLogEntryCollectionConverter
		: DataRecordConverter<AdmExecutionLogEntryCollection>
	{
		private readonly int executionLogFieldIndex;

		public AdmExecutionLogEntryCollectionConverter(int executionLogFieldIndex = 0)
		{
			this.executionLogFieldIndex = executionLogFieldIndex;
		}

		#region DbRecordConverter Implementation

		public override AdmExecutionLogEntryCollection Convert (IDataRecord dataRecord)
		{
			if (dataRecord == null)
				throw new ArgumentNullException("dataRecord");

			var result = new AdmExecutionLogEntryCollection ();

			if (!dataRecord.IsDBNull(executionLogFieldIndex))
			{
				using (var stream = new MemoryStream ())
				{
					var buffer = new byte[1024];
					long offset = 0;
					// Reads in 1024-byte chunks, advancing the offset, until GetBytes returns 0.
					// For example, a 2500-byte value is read as 1024, 1024 and 452 bytes, then the
					// loop stops.
					while (true)
					{
						long bytesRead = dataRecord.GetBytes(executionLogFieldIndex, offset, buffer, 0, buffer.Length);
						if (bytesRead == 0)
							break;
						offset += bytesRead;
						stream.Write(buffer, 0, (int)bytesRead);
					}
					// Rewinds so that Deserialize starts from the first byte.
					stream.Seek(0, SeekOrigin.Begin);
					result.Deserialize(stream);
				}
			}
			return result;
		}


		#endregion

	} // endclass AdmExecutionLogEntryCollectionConverter
}
