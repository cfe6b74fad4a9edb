using System;
using System.IO;

using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Licensing
{
    /// <summary>
    /// The licensing dates the service must keep from one start to the next: when the evaluation
    /// began and when the user limit of the license was first exceeded. They are kept encrypted in
    /// the replicable secure storage of the configuration set, so every service instance of the
    /// set reads the same dates.
    /// </summary>
    internal class LicenseSensitiveInfo
    {
        private const string secureStoreCategory = "Licensing";
        private const string secureStoreId = "LicenseSensitiveInfo";

        private DateTime evaluationStartDate;
        private DateTime licenseViolationEventDate;

        /// <summary>
        /// The time (UTC) the evaluation began: the first time the dates were read when none were
        /// stored.
        /// </summary>
        public DateTime EvaluationStartDate
        {
            get { return this.evaluationStartDate; }
        }

        /// <summary>
        /// The time (UTC) the user limit was first exceeded, or <see cref="DateTime.MinValue"/> if it
        /// is not exceeded.
        /// </summary>
        public DateTime LicenseViolationEventDate
        {
            get { return this.licenseViolationEventDate; }
            set { this.licenseViolationEventDate = value; }
        }

        /// <summary>
        /// Reads the stored dates. When none are stored, the evaluation begins now.
        /// </summary>
        public void Load()
        {
            ReplicableSecureStorageData data = ReplicableSecureStorage.GetData(secureStoreCategory, secureStoreId);
            if (data == null || data.Value == null)
            {
                this.evaluationStartDate = DateTime.UtcNow;
                this.licenseViolationEventDate = DateTime.MinValue;
                return;
            }

            using (var reader = new BinaryReader(new MemoryStream(data.Value)))
            {
                this.evaluationStartDate = DateTime.FromBinary(reader.ReadInt64());
                this.licenseViolationEventDate = DateTime.FromBinary(reader.ReadInt64());
            }
        }

        /// <summary>
        /// Stores the dates.
        /// </summary>
        public void Save()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(this.evaluationStartDate.ToBinary());
                    writer.Write(this.licenseViolationEventDate.ToBinary());
                }

                ReplicableSecureStorage.SetData(secureStoreCategory, secureStoreId, stream.ToArray());
            }
        }
    }
}
