/*
 * Describes a boolean check-box parameter whose Type always reports ADM_PT_BOOLEAN;
 * ThreeStateCheck, fixed at construction, says whether the box is three-state rather than a plain
 * on/off box.
 */
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    public class ParameterCheckBoxInfo : ParameterInfo
    {
        private bool threeStateCheck;

        public ParameterCheckBoxInfo(
            string id, 
            string name, 
            string displayName, 
            object defaultValue,
            string hint, 
            string helpText, 
            bool threeStateCheck)
            : base(id, name, displayName, defaultValue, hint, helpText)
        {
            // Stored unchanged; the base constructor handles the shared id, name, default and help
            // values.
            this.threeStateCheck = threeStateCheck;
        }

        public override ADM_PARAMETERTYPE_ENUM Type
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PT_BOOLEAN; }
        }

        public bool ThreeStateCheck
        {
            get { return threeStateCheck; }
        }
    }
}
