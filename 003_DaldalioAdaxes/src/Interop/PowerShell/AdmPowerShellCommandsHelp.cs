/*
 * Builds a list of per-command help records from PowerShell help objects, read by index through
 * the COM interface and written by XmlSerializer as a "help" root with one "hi" element per
 * record. The public AddHelpData walks each help object's properties, takes its name and synopsis,
 * and passes the parameters object to GetParametersHelp. GetParametersHelp fills a table of
 * parameter name to description, using BuildParameterDescription to flatten each description to
 * text. A record is kept only when the help object had a non-empty name. The internal members
 * merge another instance's records or add a single record, optionally skipping a name already
 * present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    [Serializable]
    [XmlRoot("help", Namespace = "")]
    public sealed class AdmPowerShellCommandsHelp : IAdmPowerShellCommandsHelp
    {
        #region IAdmPowerShellCommandsHelp members

        public int CmdletCount
        {
            get { return helpInfo.Count; }
        }

        /// <summary>
        /// Indexes the list directly, so an out-of-range index throws ArgumentOutOfRangeException.
        /// </summary>
        public IAdmPowerShellCmdletHelpInfo GetCmdletHelpInfo(int indexArg)
        {
            return helpInfo[indexArg];
        }

        #endregion

        /// <summary>
        /// The property has only a getter, so XmlSerializer adds to the list created by the field
        /// initializer; the field must stay non-null.
        /// </summary>
        [XmlElement("hi")]
        public List<AdmPowerShellCmdletHelpInfo> HelpInfo
        {
            get { return helpInfo; }
        }

        public void AddHelpData(IEnumerable psObjects)
        {
            if (psObjects == null)
            {
                throw new ArgumentNullException("psObjects");
            }

            // Null objects and objects without a property collection are skipped instead of
            // failing the whole batch.
            foreach (PSObject psObject in psObjects)
            {
                if (psObject != null &&
                    psObject.Properties != null)
                {
                    AddCmdletHelpInfo(psObject);
                }
            }
        }

        /// <summary>
        /// Appends the other instance's records in order, with no check for names already present.
        /// </summary>
        internal void AddHelpData(AdmPowerShellCommandsHelp helpData)
        {
            if (helpData == null)
            {
                throw new ArgumentNullException("helpData");
            }

            if (!Daldalio.Adaxes.Utils.CollectionExtensions.IsNullOrEmpty(helpData.helpInfo))
            {
                helpInfo.AddRange(helpData.helpInfo);
            }
        }

        /// <summary>
        /// With checkDuplicates set, a case-insensitive linear scan drops the new record if its
        /// name is already listed; otherwise the record is appended.
        /// </summary>
        internal void AddCmdletInfo(AdmPowerShellCmdletHelpInfo cmdletInfo, bool checkDuplicates)
        {
            if (checkDuplicates)
            {
                foreach (AdmPowerShellCmdletHelpInfo existingInfo in helpInfo)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(existingInfo.Name, cmdletInfo.Name))
                    {
                        return;
                    }
                }
            }

            helpInfo.Add(cmdletInfo);
        }

        private void AddCmdletHelpInfo(PSObject psObject)
        {
            if (psObject == null)
            {
                throw new ArgumentNullException("psObject");
            }

            if (psObject.Properties == null)
            {
                return;
            }

            // These defaults stay empty when a property is missing or null. A missing synopsis
            // still yields a record, but a missing name means nothing is added.
            string name = String.Empty;
            string synopsis = String.Empty;
            // There is one table per command, filled by GetParametersHelp, which only adds names
            // not already present.
            Hashtable paramsHelp = new Hashtable();

            foreach (PSPropertyInfo propertyInfo in psObject.Properties)
            {
                if (propertyInfo == null)
                {
                    continue;
                }

                // Property names are matched regardless of case.
                if (StringComparer.OrdinalIgnoreCase.Compare(propertyInfo.Name, "name") == 0)
                {
                    if (propertyInfo.Value != null)
                    {
                        name = propertyInfo.Value.ToString();
                    }
                }
                else if (StringComparer.OrdinalIgnoreCase.Compare(propertyInfo.Name, "synopsis") == 0)
                {
                    if (propertyInfo.Value != null)
                    {
                        synopsis = propertyInfo.Value.ToString();
                    }
                }
                else if (StringComparer.OrdinalIgnoreCase.Compare(propertyInfo.Name, "parameters") == 0)
                {
                    PSObject parametersPSObject = propertyInfo.Value as PSObject;
                    if (parametersPSObject == null ||
                        parametersPSObject.Properties == null)
                    {
                        continue;
                    }

                    GetParametersHelp(parametersPSObject.Properties, paramsHelp);
                }
            }

            if (!String.IsNullOrEmpty(name))
            {
                helpInfo.Add(new AdmPowerShellCmdletHelpInfo(name, synopsis, paramsHelp));
            }
        }

        /// <summary>
        /// Reads the "parameter" property of a help object's parameters section, which holds either
        /// an array of parameter objects or a single PSObject. A single PSObject is wrapped into a
        /// one-element array so one loop handles both.
        /// </summary>
        private static void GetParametersHelp(IEnumerable<PSPropertyInfo> psPropsInfo, Hashtable paramsHelp)
        {
            if (psPropsInfo == null)
            {
                throw new ArgumentNullException("psPropsInfo");
            }

            if (paramsHelp == null)
            {
                throw new ArgumentNullException("paramsHelp");
            }

            foreach (PSPropertyInfo psPropInfo in psPropsInfo)
            {
                if (StringComparer.OrdinalIgnoreCase.Compare(psPropInfo.Name, "parameter") != 0)
                {
                    continue;
                }

                object[] paramsHelpInfo = psPropInfo.Value as object[];
                if (paramsHelpInfo == null)
                {
                    PSObject paramsHelpInfoAsPSObject = psPropInfo.Value as PSObject;
                    if (paramsHelpInfoAsPSObject == null)
                    {
                        // Returning here ends the whole method, so no later property of the
                        // parameters object is read.
                        return;
                    }
                    paramsHelpInfo = new object[] { paramsHelpInfoAsPSObject };
                }

                foreach (PSObject psParamHelpInfo in paramsHelpInfo)
                {
                    string paramName = String.Empty;
                    string paramDescription = String.Empty;

                    foreach (PSPropertyInfo parameterHelpInfo in psParamHelpInfo.Properties)
                    {
                        if (StringComparer.OrdinalIgnoreCase.Compare(parameterHelpInfo.Name, "name") == 0)
                        {
                            if (parameterHelpInfo.Value != null)
                            {
                                paramName = parameterHelpInfo.Value.ToString();
                            }
                        }
                        else if (StringComparer.OrdinalIgnoreCase.Compare(parameterHelpInfo.Name, "description") == 0)
                        {
                            paramDescription = AdmPowerShellCommandsHelp.BuildParameterDescription(parameterHelpInfo);
                        }
                    }

                    // A parameter is kept only if it has both a name and a description, and the
                    // first description seen for a name wins. The Hashtable uses default string
                    // equality, so names that differ only in case become separate keys.
                    if (!String.IsNullOrEmpty(paramName) &&
                        !String.IsNullOrEmpty(paramDescription) &&
                        !paramsHelp.ContainsKey(paramName))
                    {
                        paramsHelp[paramName] = paramDescription;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens a description to one string. A plain string is returned as is, an array of
        /// PSObjects yields the first non-empty "text" property found, and any other value falls
        /// back to ToString. The result is null for a null value or for an array with no usable
        /// text, and the caller then skips the parameter.
        /// </summary>
        private static string BuildParameterDescription(PSPropertyInfo propertyInfo)
        {
            if (propertyInfo.Value == null)
            {
                return null;
            }

            string paramDescriptionAsString = propertyInfo.Value as string;
            if (paramDescriptionAsString != null)
            {
                return paramDescriptionAsString;
            }

            PSObject[] psObjects = propertyInfo.Value as PSObject[];
            if (psObjects != null)
            {
                string paramDescription = null;

                // For example, with [{Text = ""}, {Text = "The user."}], the first object's inner
                // loop breaks on the empty text and the outer check fails. The second object then
                // supplies "The user.".
                foreach (PSObject psObject in psObjects)
                {
                    if (psObject != null &&
                        psObject.Properties != null)
                    {
                        foreach (PSPropertyInfo property in psObject.Properties)
                        {
                            if (StringComparer.OrdinalIgnoreCase.Compare(property.Name, "text") == 0 &&
                                property.Value != null)
                            {
                                paramDescription = property.Value.ToString();
                                break;
                            }
                        }
                        if (!String.IsNullOrEmpty(paramDescription))
                        {
                            break;
                        }
                    }
                }
                return paramDescription;
            }

            return propertyInfo.Value.ToString();
        }

        /// <summary>
        /// Initialized at declaration, so every instance, including one XmlSerializer creates,
        /// starts with an empty list.
        /// </summary>
        List<AdmPowerShellCmdletHelpInfo> helpInfo = new List<AdmPowerShellCmdletHelpInfo>();
    }
}
