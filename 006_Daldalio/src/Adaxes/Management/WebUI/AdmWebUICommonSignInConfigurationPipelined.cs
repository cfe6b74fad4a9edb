/*
 * Exposes the common sign-in configuration through the pipeline, with two settings properties and
 * a test of sign-in conditions by id. The static helper stores each settings object as a
 * serialized value in its own directory property, and the pipelined class calls the helper with
 * itself. Conditions are gathered from the auto-selection rules of the non-pipelined object's
 * target-selection settings. They are gathered on the first condition test and then cached for the
 * life of the instance, so IsConditionMet does not see later edits to those rules.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Management.WebUI.Conditions;
using Daldalio.Adaxes.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Management.WebUI
{
    internal static class AdmWebUICommonSignInConfigurationHelper
    {
        /// <summary>
        /// Reads the settings serialized in the adm-WebUIPasswordSelfService property; the factory
        /// hands the helper a new default settings object to use when it needs one.
        /// </summary>
        public static IAdmWebUIPasswordSelfServiceSettings GetPasswordSelfServiceSettings(IAdmObject admObject)
        {
            return AdmWebUIConfigurationHelper.DeserializeValue<AdmWebUIPasswordSelfServiceSettings>(
                admObject,
                "adm-WebUIPasswordSelfService",
                () => new AdmWebUIPasswordSelfServiceSettings());
        }

        public static void SetPasswordSelfServiceSettings(IAdmObject admObject, IAdmWebUIPasswordSelfServiceSettings value)
        {
            AdmWebUIConfigurationHelper.SerializeValue(admObject, "adm-WebUIPasswordSelfService", value);
        }

        public static IAdmWebUISignInTargetWebUISelectionSettings GetSignInTargetWebUISelectionSettings(IAdmObject admObject)
        {
            return AdmWebUIConfigurationHelper.DeserializeValue<AdmWebUISignInTargetWebUISelectionSettings>(
               admObject,
               "adm-WebUISignInTargetWebUISelection",
               () => new AdmWebUISignInTargetWebUISelectionSettings());
        }

        /// <summary>
        /// The getter above and this setter must use the same property name, or written settings
        /// would not be read back.
        /// </summary>
        public static void SetSignInTargetWebUISelectionSettings(IAdmObject admObject, IAdmWebUISignInTargetWebUISelectionSettings value)
        {
            AdmWebUIConfigurationHelper.SerializeValue(admObject, "adm-WebUISignInTargetWebUISelection", value);
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class AdmWebUICommonSignInConfigurationPipelined : AdmWebUIConfigurationPipelined, IAdmWebUICommonSignInConfiguration, IAdmWebUISignInConditionTest
    {
        /// <summary>
        /// Maps condition id to condition; GetConditions builds it on first use, and a null value
        /// marks an id that occurs more than once.
        /// </summary>
        private Dictionary<Guid, IWebUISignInCondition> conditionMap;

        public AdmWebUICommonSignInConfigurationPipelined(AdmWebUICommonSignInConfiguration nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        public IAdmWebUIPasswordSelfServiceSettings PasswordSelfServiceSettings
        {
            get => AdmWebUICommonSignInConfigurationHelper.GetPasswordSelfServiceSettings(this);
            set => AdmWebUICommonSignInConfigurationHelper.SetPasswordSelfServiceSettings(this, value);
        }

        public IAdmWebUISignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings
        {
            get => AdmWebUICommonSignInConfigurationHelper.GetSignInTargetWebUISelectionSettings(this);
            set => AdmWebUICommonSignInConfigurationHelper.SetSignInTargetWebUISelectionSettings(this, value);
        }

        public bool IsConditionMet(string conditionIdArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(conditionIdArg, nameof(conditionIdArg));
            // A string that is not a GUID makes the Guid constructor throw a FormatException
            // instead of returning false.
            var guidArg = new Guid(conditionIdArg);
            if (!GetConditions().TryGetValue(guidArg, out var condition))
            {
                return false;
            }

            // Null means several conditions across the rules share this id, so none is chosen and
            // the result is false.
            if (condition == null)
            {
                return false;
            }

            // The chosen condition is evaluated against the access token of this object's client
            // context.
            return condition.IsConditionMet(ObjectInfo.ClientContext.AccessToken);
        }

        private Dictionary<Guid, IWebUISignInCondition> GetConditions()
        {
            if (conditionMap != null)
            {
                return conditionMap;
            }

            // The first call reads the rules and stores the map; every later call returns that
            // same dictionary.
            return conditionMap = ReadConditions();
        }

        private Dictionary<Guid, IWebUISignInCondition> ReadConditions()
        {
            var results = new Dictionary<Guid, IWebUISignInCondition>();
            foreach (IAdmWebUISignInTargetWebUISelectionRule rule in
                ((IAdmWebUICommonSignInConfiguration)NonPipelinedObject).SignInTargetWebUISelectionSettings.AutoSelection.Rules)
            {
                foreach (IWebUISignInCondition condition in rule.Conditions)
                {
                    // Ids from all rules share one dictionary, so the same id in two rules counts
                    // as a duplicate.
                    var id = new Guid(condition.Id);
                    if (!results.ContainsKey(id))
                    {
                        results.Add(id, condition);
                        continue;
                    }

                    // Example: ids A, B, A give A → null and B → its condition; a third A finds
                    // the key again and leaves null.
                    results[id] = null;
                }
            }

            return results;
        }
    }
}
