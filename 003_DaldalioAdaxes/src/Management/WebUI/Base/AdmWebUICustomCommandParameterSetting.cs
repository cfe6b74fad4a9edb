/*
 * Holds one custom-command parameter's web UI settings and carries them through XML serialization:
 * an id, an override flag, visibility and read-only flags map straight to attributes. The default
 * value is an arbitrary object, so it cannot be an attribute itself; it is exposed as a Base64
 * string through DefaultValueInternal, which both the getter and the setter of DefaultValue share
 * through one field.
 */
using System;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [Serializable]
    public class AdmWebUICustomCommandParameterSetting : IAdmWebUICustomCommandParameterSetting
    {
        private string id;
        private bool isOverridden;
        private object defaultValue;
        private bool isReadonly;
        private bool isVisible;

        [XmlAttribute("parameterId")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [XmlAttribute("isOverride")]
        public bool IsOverridden 
        { 
            get { return isOverridden; } 
            set { isOverridden = value; }
        }

        /// <summary>
        /// Kept out of the XML directly; the same field is written and read as a string through
        /// DefaultValueInternal.
        /// </summary>
        [XmlIgnore]
        public object DefaultValue 
        { 
            get { return defaultValue; } 
            set { defaultValue = value; }
        }

        [XmlAttribute("isReadonly")]
        public bool IsReadonly 
        { 
            get { return isReadonly; } 
            set { isReadonly = value; }
        }

        [XmlAttribute("isVisible")]
        public bool IsVisible 
        { 
            get { return isVisible; } 
            set { isVisible = value; }
        }

        #region Internal Representation Only
        /// <summary>
        /// Converts the object to Base64 on write and back on read. A null default yields a null
        /// string, which XmlSerializer leaves out as an attribute, and a missing attribute leaves
        /// the value null.
        /// </summary>
        [XmlAttribute("defaultValue")]
        public string DefaultValueInternal
        {
            get
            {
                if (defaultValue != null)
                {
                    return XmlSerializationHelper.SerializeObjectAsBase64(defaultValue);
                }

                return null;
            }
            set
            {
                defaultValue = (value != null) ? XmlSerializationHelper.DeserializeObjectFromBase64(value) : null;
            }
        }
        #endregion
    }
}
