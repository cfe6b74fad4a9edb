/*
 * Records the outcome of a directory operation: its name, whether it succeeded, whether it was a
 * no-op, the ADsPath of the affected object, and an execution log collection. The constructor that
 * takes values requires a non-empty operation name, but the default constructor leaves the name
 * null. Clear resets the log, the name and the success flag. It leaves AffectedObjectAdsPath and
 * Noop unchanged.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Guid = System.Guid;

namespace Daldalio.Adaxes.Adsi
{
    [System.Serializable]
    [Guid("F22F8AD4-1A2C-49F5-B2FB-DA60D337A72E")]
    [ComVisible(true)]
    public class AdmOperationInfo : IAdmOperationInfo2, IAdmOperationInfo
    {
        public AdmOperationInfo()
        {
            entryCollection = new AdmExecutionLogEntryCollection();
        }

        /// <summary>
        /// affectedObjectAdsPath is not validated and may be null or empty.
        /// </summary>
        public AdmOperationInfo(
            string operationName,
            string affectedObjectAdsPath,
            bool operationSucceeded)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(
                operationName,
                nameof(operationName));

            this.operationName = operationName;
            this.operationSucceeded = operationSucceeded;
            this.entryCollection = new AdmExecutionLogEntryCollection();
            this.affectedObjectAdsPath = affectedObjectAdsPath;
        }

        public string OperationName
        {
            get
            {
                return operationName;
            }
            set
            {
                operationName = value;
            }
        }

        /// <summary>
        /// Recreates the collection whenever the field is null, so callers always get a collection
        /// to read or append to.
        /// </summary>
        public IAdmExecutionLogEntryCollection ExecutionLog
        {
            get
            {
                if (entryCollection == null)
                {
                    entryCollection = new AdmExecutionLogEntryCollection();
                }

                return entryCollection;
            }
        }

        public bool OperationSucceeded
        {
            get
            {
                return operationSucceeded;
            }
            set
            {
                operationSucceeded = value;
            }
        }

        /// <summary>
        /// The name becomes an empty string rather than null, and the log is cleared in place, not
        /// replaced.
        /// </summary>
        public void Clear()
        {
            ExecutionLog.Clear();
            operationName = string.Empty;
            operationSucceeded = false;
        }

        public string AffectedObjectAdsPath => affectedObjectAdsPath;

        public bool Noop
        {
            get
            {
                return noop;
            }
            set
            {
                noop = value;
            }
        }

        /// <summary>
        /// Has an empty body, so calling it changes no state.
        /// </summary>
        public void PingIAdmOperationInfo2()
        {
        }

        private AdmExecutionLogEntryCollection entryCollection;

        private string operationName;

        private bool operationSucceeded;

        private string affectedObjectAdsPath;

        private bool noop;
    }
}
