using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Export
{
    /// <summary>
    /// Directory objects to export, each read as a record whose fields are the object's properties.
    /// </summary>
    public class ExportDataRecordCollection : IEnumerable<IExportDataRecord>
    {
        private readonly List<string> fieldNames;
        private readonly List<IExportDataRecord> records = new List<IExportDataRecord>();

        /// <summary>
        /// Without field names, the fields are the properties of the objects, in the order they
        /// are first met.
        /// </summary>
        public ExportDataRecordCollection(IEnumerable<string> fieldNames, IEnumerable<DirectoryObjectInfo> objects)
        {
            this.fieldNames = fieldNames == null ? new List<string>() : new List<string>(fieldNames);

            foreach (DirectoryObjectInfo obj in objects)
            {
                if (fieldNames == null)
                {
                    foreach (string propertyName in obj.PropertyNames)
                    {
                        if (!this.fieldNames.Contains(propertyName))
                        {
                            this.fieldNames.Add(propertyName);
                        }
                    }
                }

                this.records.Add(new DirectoryObjectRecord(obj));
            }
        }

        public int Count
        {
            get { return this.records.Count; }
        }

        public string[] GetAllFieldNames()
        {
            return this.fieldNames.ToArray();
        }

        public IEnumerator<IExportDataRecord> GetEnumerator()
        {
            return this.records.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private sealed class DirectoryObjectRecord : IExportDataRecord
        {
            private readonly DirectoryObjectInfo obj;

            public DirectoryObjectRecord(DirectoryObjectInfo obj)
            {
                this.obj = obj;
            }

            /// <summary>
            /// A property the object does not hold reads as no values.
            /// </summary>
            public object[] GetFieldValues(string fieldName)
            {
                IList values = this.obj[fieldName];
                if (values == null)
                {
                    return new object[0];
                }

                object[] result = new object[values.Count];
                values.CopyTo(result, 0);
                return result;
            }
        }
    }
}
