using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Represents a result of synchronizing multiple Entra ID Self-Service Policies with their respective
    /// Entra ID domains.
    /// </summary>
    [XmlRoot(ElementName = "selfServiceClientEntraSyncResults", Namespace = "http://daldalio.com/adaxes")]
    public class SelfServiceClientEntraIdSyncResultsDocument
    {
        /// <summary>
        /// Synchronization results.
        /// </summary>
        [XmlArray("results", Namespace = "http://daldalio.com/adaxes")]
        [XmlArrayItem("result", typeof(SyncResult))]
        public SyncResult[] Results
        {
            // Never returns null, so callers can read Length without a check, even when XML
            // deserialization leaves the field unset.
            get { return results ?? Array.Empty<SyncResult>(); }
            // Assigning null stores an empty array, so the property keeps its never-null rule for
            // writers too.
            set { results = value ?? Array.Empty<SyncResult>(); }
        }
        private SyncResult[] results;

        /// <summary>
        /// Serializes an array of Entra ID synchronization results.
        /// </summary>
        /// <param name="results">The synchronization results to serialize.</param>
        /// <returns>
        /// An XML string containing the serialized results,
        /// or <c>null</c> when no eligible results to be serialized.
        /// </returns>
        public static string Serialize(IEnumerable<Interop.Adsi.Management.IAdmSelfServiceClientEntraIdSyncResult> results)
        {
            if (results == null)
            {
                return null;
            }

            var serializationResults = new List<SyncResult>();

            foreach (var item in results)
            {
                // Entries without a domain name are dropped; if every entry is dropped the method
                // returns null rather than an empty document.
                if (string.IsNullOrEmpty(item.DomainName))
                {
                    continue;
                }

                var entry = new SyncResult();
                // PolicyId is copied along with the other fields, so it survives a round trip.
                entry.FromAdmSelfServiceClientEntraDomainSyncResult(item);
                serializationResults.Add(entry);
            }

            // Null, rather than an empty results element, is the signal for nothing to store;
            // Deserialize maps null and empty back to an empty array.
            if (serializationResults.Count == 0)
            {
                return null;
            }

            var document = new SelfServiceClientEntraIdSyncResultsDocument()
            {
                Results = serializationResults.ToArray(),
            };

            return XmlSerializationHelper.SerializeObjectByXmlSerializer(document, false, false);
        }

        /// <summary>
        /// Deserializes an XML string into an array of AdmSelfServiceClientEntraDomainSyncResult instances.
        /// </summary>
        /// <param name="xml">The XML string to deserialize.</param>
        /// <returns>
        /// An array of AdmSelfServiceClientEntraDomainSyncResult containing the deserialized results.
        /// </returns>
        public static Adaxes.Interop.Adsi.Management.IAdmSelfServiceClientEntraIdSyncResult[] Deserialize(string xml)
        {
            // Null or empty input, as produced by Serialize for no results, yields an empty array
            // instead of a parse error.
            if (string.IsNullOrEmpty(xml))
            {
                return Array.Empty<Adaxes.Interop.Adsi.Management.IAdmSelfServiceClientEntraIdSyncResult>();
            }

            var document = XmlSerializationHelper.DeserializeObjectByXmlSerializer<SelfServiceClientEntraIdSyncResultsDocument>(xml);

            // Results is never null, so checking Length is enough to detect a document with no
            // result elements.
            if (document.Results.Length == 0)
            {
                return Array.Empty<Adaxes.Interop.Adsi.Management.IAdmSelfServiceClientEntraIdSyncResult>();
            }

            var results = new List<Adaxes.Interop.Adsi.Management.IAdmSelfServiceClientEntraIdSyncResult>();
            foreach (var item in document.Results)
            {
                results.Add(item.ToAdmSelfServiceClientEntraDomainSyncResult());
            }

            return results.ToArray();
        }

        /// <summary>
        /// Represents a synchronization result between a Self-Service Policy and an Entra ID domain.
        /// </summary>
        public class SyncResult
        {
            /// <summary>
            /// Gets or sets the <see cref="ADM_PSSCLIENTENTRASYNCTYPE_ENUM"/> value of the synchronization attempt.
            /// </summary>
            [XmlIgnore]
            public ADM_PSSCLIENTENTRASYNCTYPE_ENUM Type
            {
                get { return type; }
                set { type = value; }
            }
            private ADM_PSSCLIENTENTRASYNCTYPE_ENUM type;

            /// <summary>
            /// Internal property converting the type value to/from an integer for serialization/deserialization.
            /// </summary>
            [XmlAttribute("type")]
            public int TypeInternal { get { return (int)Type; } set { Type = (ADM_PSSCLIENTENTRASYNCTYPE_ENUM)value; } }

            /// <summary>
            /// Gets or sets the name of the Entra ID domain associated with the synchronization attempt.
            /// </summary>
            [XmlAttribute("domainName")]
            public string DomainName
            {
                get { return domainName; }
                set { domainName = value; }
            }
            private string domainName;

            /// <summary>
            /// Gets or sets the identifier of the policy associated with the synchronization attempt.
            /// </summary>
            [XmlAttribute("policyId")]
            public string PolicyId
            {
                get { return policyId; }
                set { policyId = value; }
            }
            private string policyId;

            /// <summary>
            /// Gets or sets the date and time of the synchronization attempt.
            /// </summary>
            [XmlIgnore]
            public DateTime Date
            {
                get { return date; }
                set { date = value; }
            }
            /// <summary>
            /// Internal property converting the date private field to/from a string for serialization/deserialization.
            /// </summary>
            [XmlAttribute("date")]
            public string DateInternal
            {
                get
                {
                    // Written in round-trip "o" format, for example 2024-01-02T03:04:05.0000000Z
                    // for a UTC value, so the DateTimeKind is kept when read back.
                    return DateTimeStringMapper.MapDateToString(date);
                }
                set
                {
                    // A missing or empty attribute becomes DateTime.MinValue rather than failing
                    // deserialization.
                    date = DateTimeStringMapper.MapStringToDate(value);
                }
            }
            private DateTime date;

            /// <summary>
            /// Gets or sets a value indicating whether the synchronization attempt was successful.
            /// </summary>
            [XmlAttribute("success")]
            public bool Success
            {
                get { return success; }
                set { success = value; }
            }
            private bool success;

            /// <summary>
            /// Gets or sets the details of the synchronization error.
            /// </summary>
            [XmlAttribute("error")]
            public string Error
            {
                get { return error; }
                set { error = value; }
            }
            private string error;

            // Helper functions to convert from/to AdmSelfServiceClientEntraDomainSyncResult:

            public void FromAdmSelfServiceClientEntraDomainSyncResult(Adaxes.Interop.Adsi.Management.IAdmSelfServiceClientEntraIdSyncResult result)
            {
                this.Type = result.Type;
                this.DomainName = result.DomainName;
                this.PolicyId = result.PolicyId;
                this.Success = result.Success;
                this.Date = result.Date;
                this.Error = result.Error;
            }

            public Adaxes.Interop.Adsi.Management.IAdmSelfServiceClientEntraIdSyncResult ToAdmSelfServiceClientEntraDomainSyncResult()
            {
                return new AdmSelfServiceClientEntraIdSyncResult(Type, DomainName)
                {
                    PolicyId = PolicyId,
                    Success = Success,
                    Date = Date,
                    Error = Error,
                };
            }

            private static class DateTimeStringMapper
            {
                public static DateTime MapStringToDate(string value)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        return DateTime.MinValue;
                    }

                    // RoundtripKind restores the Kind encoded by the "o" format: a trailing Z
                    // gives Utc, an offset gives Local, none gives Unspecified.
                    return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }

                /// <summary>
                /// The DateTime passed from DateInternal is never null, so the empty-string branch
                /// is not reached from there.
                /// </summary>
                public static string MapDateToString(DateTime? value)
                {
                    if (value == null)
                    {
                        return string.Empty;
                    }

                    return value.Value.ToString("o", CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
