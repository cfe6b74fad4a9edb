/*
 * Exposes a general log filtered by start and end time, marshaled by reference. The filter is
 * created on first access. Log builds an AdmLog from the current database provider and reuses it
 * until either setter marks the filter as changed.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Logging
{
	[Serializable]
	[ComVisible(true)]
	public class AdmGeneralLog : AdmMarshalByRefObject, IAdmGeneralLog
	{
		#region Fields

		private LogRequestParams requestParams;
		
		private bool paramsModified;
		private AdmLog log;

        #endregion

        #region IAdmGeneralLog Members

        public DateTime StartDateTime
		{
			get => RequestParams.StartDateTime;
			set
			{
				paramsModified = true;
				RequestParams.StartDateTime = value;
			}
		}

		public DateTime EndDateTime
		{
			get => RequestParams.EndDateTime;
			set
			{
				paramsModified = true;
				RequestParams.EndDateTime = value;
			}
		}

		public IAdmLog Log
		{
			get
			{
				// Reading Log twice with no setter call in between returns the same instance.
				if (paramsModified || log == null)
				{
					log = new AdmLog(DbAccessProviderFactory.Instance.GetCurrentProvider(),
						RequestParams);
					paramsModified = false;
				}
				return log;
			}
		}

		#endregion

		private LogRequestParams RequestParams
		{
			get
			{
				if (requestParams == null)
				{
					requestParams = new LogRequestParams();
				}
				return requestParams;
			}
		}
	}
}
