/*
 * Turns one row of a log query result into an AdmLogRecord. Columns are read by fixed ordinal
 * through the Field constants, so the SELECT that feeds this converter must return its columns in
 * exactly that order. The initiator columns are gathered into an AdmInitiator, and the optional
 * reason code and label into an OperationReasonInfo. Each record also gets the fetcher passed to
 * the constructor.
 */
using System;
using System.Data;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Logging.MSSql
{
	internal class AdmLogRecordConverter : DataRecordConverter<AdmLogRecord>
	{
		public AdmLogRecordConverter(ILogRecordDataFetcher2 logRecordDataFetcher)
		{
			this.logRecordDataFetcher = logRecordDataFetcher;
		}

		public override AdmLogRecord Convert(IDataRecord dataRecord)
		{
			if (dataRecord == null)
			{
				throw new ArgumentNullException("dataRecord");
			}


			Guid operationId = dataRecord.GetGuid(Field.Id);
			DateTime startTime = GetDateTimeFromDataRecord(dataRecord, Field.StartTime);
			DateTime completionTime = GetDateTimeFromDataRecord(dataRecord, Field.CompletionTime);
			string commandSender = GetStringFromDataRecord(dataRecord, Field.CommandSender);
			string descriptionXml = GetStringFromDataRecord(dataRecord, Field.DescriptionXml);
			OPERATION_STATE_ENUM state = (OPERATION_STATE_ENUM) dataRecord.GetInt32(Field.State);
			string logonComputer = GetStringFromDataRecord(dataRecord, Field.LogonComputer);
			string serviceHost = GetStringFromDataRecord(dataRecord, Field.ServiceHost);
			Guid targetObjectId = GetGuidFromDataRecord(dataRecord, Field.TargetObjectId);
			string targetObjectName = GetStringFromDataRecord(dataRecord, Field.TargetObjectName);
			string targetObjectType = GetStringFromDataRecord(dataRecord, Field.TargetObjectType);
			Guid initiatorId = GetGuidFromDataRecord(dataRecord, Field.InitiatorId);
			string initiatorAdspath = GetStringFromDataRecord(dataRecord, Field.InitiatorAdsPath);
			string initiatorName = GetStringFromDataRecord(dataRecord, Field.InitiatorName);
			// The SID is read with a cap of Sid.MaxBinaryLength bytes. A null result is replaced
			// by an empty array, so AdmInitiator never receives a null SID.
			byte[] initiatorSid = 
				GetBytesFromDataRecord(dataRecord, Field.InitiatorSid, Sid.MaxBinaryLength);
			if (initiatorSid == null)
			{
				initiatorSid = new byte[] { };
			}
			string initiatorObjectClass = GetStringFromDataRecord(dataRecord, Field.InitiatorObjectClass);
			
			// The initiator GUID is passed on as the byte array from Guid.ToByteArray, not as a
			// Guid value, and the target GUID is passed the same way.
			AdmInitiator initiator = new AdmInitiator(initiatorAdspath, initiatorName, logonComputer, initiatorSid,
				initiatorId.ToByteArray(), initiatorObjectClass);

			OperationReasonInfo operationReason = null;
			string reasonCode = GetStringFromDataRecord(dataRecord, Field.OperationReason);
			// The label column is read only when a reason code is present. With a null code the
			// record gets a null reason, and any label in the row is ignored.
			if (reasonCode != null)
			{
				operationReason = new OperationReasonInfo(reasonCode,
					GetStringFromDataRecord(dataRecord, Field.OperationReasonLabel));
			}

			// The path and the execution log entries are not columns of the row, so they are
			// passed as null.
			AdmLogRecord record = new AdmLogRecord(
				startTime,
				completionTime,
				targetObjectId.ToByteArray(),
				initiator,
				commandSender,
				(string[]) null /* path */,
				descriptionXml,
				state,
				(IAdmExecutionLogEntryCollection) null /* executionLogEntries */,
				targetObjectName,
				targetObjectType,
				serviceHost,
				operationReason);

			// OperationId and DataFetcher are set after construction because the constructor takes
			// neither of them.
			record.OperationId = operationId;
			record.DataFetcher = logRecordDataFetcher;

			return record;
		}

		private readonly ILogRecordDataFetcher2 logRecordDataFetcher;

		/// <summary>
		/// These are column ordinals 0 to 17 of the result set. If the query's columns are
		/// reordered or changed, these values must be changed to match.
		/// </summary>
		private static class Field
		{
			public const int Id = 0;
			public const int StartTime = 1;
			public const int CompletionTime = 2;
			public const int CommandSender = 3;
			public const int DescriptionXml = 4;
			public const int State = 5;
			public const int LogonComputer = 6;
			public const int ServiceHost = 7;
			public const int TargetObjectId = 8;
			public const int TargetObjectName = 9;
			public const int TargetObjectType = 10;
			public const int InitiatorId = 11;
			public const int InitiatorAdsPath = 12;
			public const int InitiatorName = 13;
			public const int InitiatorSid = 14;
			public const int InitiatorObjectClass = 15;
			public const int OperationReason = 16;
			public const int OperationReasonLabel = 17;
		}
	}
}
