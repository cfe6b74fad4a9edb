/*
 * Exception for a full LDAP connection pool whose Message appends a dump built from the string
 * values in Data, each value on its own line under a header. When Data is empty, nothing is
 * appended.
 */
using System;
using System.Collections;
using System.Text;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Directory.Ldap
{
    public class LdapConnectionPoolFullException : Exception
    {
        public LdapConnectionPoolFullException() { }
        public LdapConnectionPoolFullException(string message) : base(message) { }
        public LdapConnectionPoolFullException(string message, Exception innerException) : base(message, innerException) { }

        public override string Message
        {
            get { return base.Message + DumpPool(); }
        }

        /// <summary>
        /// Values that are not strings, or are empty strings, are skipped, while the header still
        /// appears whenever Data holds any entry.
        /// </summary>
        private string DumpPool()
        {
            StringBuilder sb = new StringBuilder();

            IDictionary dataDictionary = Data;
            if (dataDictionary.Count != 0)
            {
                sb.Append(Environment.NewLine);
                sb.Append(Strings.LdapConnectionPoolFullExceptionDumpHeader);
                sb.Append(Environment.NewLine);

                foreach (object value in dataDictionary.Values)
                {
                    // values added here are controlled within Adaxes
                    string dump = value as string;
                    if (!string.IsNullOrEmpty(dump))
                    {
                        sb.Append(dump);
                        sb.Append(Environment.NewLine);
                    }
                }
            }

            return sb.ToString();
        }
    }
}
