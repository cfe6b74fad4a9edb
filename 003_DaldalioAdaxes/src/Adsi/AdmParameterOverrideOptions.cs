/*
 * Holds options for overriding one parameter: its name, a default value of any type, and whether
 * it is visible. It is exposed to COM under a ProgId and is serializable. A new instance has a
 * null name and default value and is visible.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Adsi
{
    [System.Serializable]
    [Guid("76EAAB47-1B38-41C0-9616-13061802ED92")]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmParameterOverrideOptions")]
    public class AdmParameterOverrideOptions :
        IAdmParameterOverrideOptions
    {
        public AdmParameterOverrideOptions()
        {
        }

        public string ParameterName
        {
            get
            {
                return this.parameterName;
            }
            set
            {
                this.parameterName = value;
            }
        }

        public object DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
            set
            {
                this.defaultValue = value;
            }
        }

        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
            }
        }

        private string parameterName;

        private object defaultValue;

        /// <summary>
        /// Starts as true, so a parameter stays visible unless Visible is set to false.
        /// </summary>
        private bool visible = true;
    }
}
