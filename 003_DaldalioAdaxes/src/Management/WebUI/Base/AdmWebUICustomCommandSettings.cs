/*
 * Keeps custom command parameter settings in one array of the concrete type. Callers see it
 * through the interface-typed Parameters, and XmlSerializer sees it through ParametersInternal,
 * written as a parameters element of parameter items. Both getters return an empty array in place
 * of null.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [Serializable]
    public class AdmWebUICustomCommandSettings: IAdmWebUICustomCommandSettings
    {
        /// <summary>
        /// Kept out of XML because XmlSerializer cannot handle interface-typed members.
        /// </summary>
        [XmlIgnore]
        public IAdmWebUICustomCommandParameterSetting[] Parameters
        {
            get => GetParametersSettings();
            set => SetParametersSettings(value);
        }

        [XmlArray("parameters", Namespace = "http://daldalio.com/adaxes")]
        [XmlArrayItem("parameter", Type = typeof(AdmWebUICustomCommandParameterSetting))]
        public AdmWebUICustomCommandParameterSetting[] ParametersInternal
        {
            get => parameters ?? Array.Empty<AdmWebUICustomCommandParameterSetting>();
            set => parameters = value;
        }

        private IAdmWebUICustomCommandParameterSetting[] GetParametersSettings()
        {
            // Cast and ToArray build a new array on each read, so replacing its slots does not
            // change the stored settings.
            return parameters == null ? Array.Empty<IAdmWebUICustomCommandParameterSetting>() : parameters.Cast<IAdmWebUICustomCommandParameterSetting>().ToArray();
        }

        private void SetParametersSettings(IAdmWebUICustomCommandParameterSetting[] items)
        {
            // Null clears the store, and the getters then report it as empty.
            if (items == null)
            {
                parameters = null;
                return;
            }

            // Null entries are dropped, and any item that is not the concrete type makes Cast
            // throw while ToArray runs.
            parameters = items.Where(item => item != null).Cast<AdmWebUICustomCommandParameterSetting>().ToArray();
        }

        private AdmWebUICustomCommandParameterSetting[] parameters;
    }
}
