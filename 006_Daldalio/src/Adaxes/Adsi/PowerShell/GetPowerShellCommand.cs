/*
 * Base for commands whose output is kept as typed property sets. ProcessResult turns each non-null
 * PSObject into a new T loaded through LoadFromPSObject, and GetResultObjects then returns those
 * objects read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal abstract class GetPowerShellCommand<T> : PowerShellCommand where T : PSPropertySet, new()
    {
        private List<T> resultObjects;

        /// <summary>
        /// A null results list gives an empty collection, not an error.
        /// </summary>
        public override void ProcessResult(IList<PSObject> results)
        {
            if (results != null)
            {
                this.resultObjects = new List<T>(results.Count);
                foreach (PSObject result in results)
                {
                    if (result != null)
                    {
                        var resultObject = CreateEmptyPropertySet();
                        resultObject.LoadFromPSObject(result);
                        this.resultObjects.Add(resultObject);
                    }
                }
            }
            else
            {
                this.resultObjects = new List<T>();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException until ProcessResult or SetResultObjects has run.
        /// </summary>
        public ReadOnlyCollection<T> GetResultObjects()
        {
            if (resultObjects == null)
            {
                throw new InvalidOperationException();
            }
            return resultObjects.AsReadOnly();
        }

        /// <summary>
        /// Copies the given sequence and replaces any earlier results.
        /// </summary>
        public void SetResultObjects(IEnumerable<T> resultObjectsValue)
        {
            resultObjects = new List<T>(resultObjectsValue);
        }

        private static T CreateEmptyPropertySet()
        {
            return new T();
        }
    }
}
