/*
 * Runs a final normalization pass over the Actions and Operations sections of a WebUI
 * configuration, cutting Reset MFA settings down to the MFA targets the service can reset. Two
 * probes of resetMfaQueries decide this. Adaxes MFA applies when at least one auth app is in use,
 * and Microsoft 365 MFA applies when that query says so. AdjustResetMfaSettings applies both
 * probes to one settings object. NormalizeStandardOperation then disables the Reset MFA operation
 * when nothing is left, and NormalizeAction drops Reset MFA actions in the same case.
 * GetChangesTracker joins a tracker over the same two probes with the base tracker, so a change in
 * either probe is reported as out of date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    /// <summary>
    /// Final modifications of `Actions` and `Operations` sections of WebUI configuration.
    /// Should be last modifier of WebUI configurations,
    /// as its changes depend on result of other WebUI configuration modifications.
    /// </summary>
    public class AppNormalizeActionsAndOperationsModifier : NormalizeActionsAndOperationsModifier
    {
        /// <summary>
        /// Source of both applicability probes, used by the properties below and by the nested
        /// tracker.
        /// </summary>
        private readonly IResetMfaQueries resetMfaQueries;

        public AppNormalizeActionsAndOperationsModifier(IResetMfaQueries resetMfaQueries, IAdaxesConfigurationQueries configurationQueries, ILogger logger)
            : base(configurationQueries, logger)
        {
            this.resetMfaQueries = resetMfaQueries;
        }

        /// <summary>
        /// True when at least one Adaxes auth app is in use; the query runs again on every read.
        /// </summary>
        private bool IsAdaxesMfaApplicable => resetMfaQueries.GetAdaxesUsedAuthApps().Length > 0;
        private bool IsM365MfaApplicable => resetMfaQueries.IsMfaResetForM365Applicable();

        /// <summary>
        /// The composite holds this modifier's own tracker first and then the base tracker, so both
        /// kinds of change are watched together.
        /// </summary>
        public override IDirectoryChangesTracker GetChangesTracker()
        {
            var trackers = new IDirectoryChangesTracker[]
                {
                    new AdaxesServiceChangesTracker(this),
                    base.GetChangesTracker()
                };
            return new CompositeChangesTracker(trackers);
        }

        /// <summary>
        /// Tracks the two MFA applicability flags so that the normalized configuration can be
        /// flagged stale when either flag changes.
        /// </summary>
        private class AdaxesServiceChangesTracker : IDirectoryChangesTracker
        {
            private readonly AppNormalizeActionsAndOperationsModifier modifier;

            public AdaxesServiceChangesTracker(AppNormalizeActionsAndOperationsModifier modifier)
            {
                this.modifier = modifier;
            }

            /// <summary>
            /// The snapshot must be null or a Tuple&lt;bool, bool&gt; with Item1 as the Microsoft
            /// 365 flag and Item2 as the Adaxes flag; any other type makes the cast throw
            /// InvalidCastException.
            /// </summary>
            public TrackDirectoryChangesResult IsUpToDate(object stateSnapshot)
            {
                modifier.Logger.Trace(Web.Core.Resources.LogStrings.EnterMethodTemplate, "AppNormalizeActionsAndOperationsModifier.AdaxesServiceChangesTracker.IsUpToDate");

                bool isM365MfaResettable = modifier.resetMfaQueries.IsMfaResetForM365Applicable();
                bool isDs1MfaResettable = modifier.resetMfaQueries.GetAdaxesUsedAuthApps().Length > 0;
                var formerState = (Tuple<bool, bool>)stateSnapshot;
                // A null snapshot, such as on the first check, always counts as out of date, so
                // fresh flags are captured.
                if (formerState != null && formerState.Item1 == isM365MfaResettable && formerState.Item2 == isDs1MfaResettable)
                {
                    modifier.Logger.Trace(Web.Core.Resources.LogStrings.EnterMethodTemplate, "AppNormalizeActionsAndOperationsModifier.AdaxesServiceChangesTracker.IsUpToDate");
                    modifier.Logger.Trace(Web.Core.Resources.LogStrings.ExitMethodWithResultTemplate, "AppNormalizeActionsAndOperationsModifier.AdaxesServiceChangesTracker.IsUpToDate", true);
                    // When nothing has changed, the old snapshot is handed back unchanged.
                    return new TrackDirectoryChangesResult(true, formerState);
                }

                modifier.Logger.Trace(Web.Core.Resources.LogStrings.ExitMethodWithResultTemplate, "AppNormalizeActionsAndOperationsModifier.AdaxesServiceChangesTracker.IsUpToDate", false);
                // The new snapshot records the current flags in the same order the comparison
                // above expects.
                return new TrackDirectoryChangesResult(false, new Tuple<bool, bool>(isM365MfaResettable, isDs1MfaResettable));
            }
        }

        #region NormalizeAction methods

        /// <summary>
        /// After the base normalization, gives a Reset MFA operation default settings and disables
        /// it when none of its targets can be reset.
        /// </summary>
        protected override void NormalizeStandardOperation(OperationDtoBase operation, IDictionary<string, PossibleObjectType> possibleTypes, OperationDtoBase[] allOperations)
        {
            base.NormalizeStandardOperation(operation, possibleTypes, allOperations);

            switch (operation)
            {
                case ResetMfaOperationDto resetMfa:
                    // Operations with no parameters get the legacy settings, even when disabled,
                    // so later code can read Parameters without a null check.
                    resetMfa.Parameters ??= ResetMfaSettingsDto.CreateLegacy();
                    if (resetMfa.Enabled)
                    {
                        // Only enabled operations are adjusted; a null result means neither target
                        // is available, so the operation is switched off rather than left pointing
                        // at nothing.
                        var settings = AdjustResetMfaSettings(resetMfa.Parameters);
                        if (settings != null)
                        {
                            resetMfa.Parameters = settings;
                        }
                        else
                            resetMfa.Enabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps a group only if it is enabled, passes the base check and still has at least one
        /// action afterward; an empty or null action list removes the group.
        /// </summary>
        protected override bool NormalizeActionGroup(ActionGroupDto group, WebInterfaceConfiguration wholeConfig)
        {
            if (!group.Enabled)
                return false;

            if (!base.NormalizeActionGroup(group, wholeConfig))
                return false;

            if (group.Actions == null || group.Actions.Length == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns false to drop an action. Disabled actions, actions the base rejects, custom
        /// commands whose command is disabled, and Reset MFA actions with no usable target are all
        /// dropped.
        /// </summary>
        protected override bool NormalizeAction(ActionDtoBase action, WebInterfaceConfiguration wholeConfig)
        {
            if (!action.Enabled)
                return false;

            if (!base.NormalizeAction(action, wholeConfig))
                return false;

            switch (action.Type)
            {
                case ActionType.CustomCommand:
                    return !((CustomCommandActionDto)action).CustomCommandInfo.Disabled;

                case ActionType.ResetMfa:
                    var resetMfaAction = (ResetMfaActionDto)action;
                    // A missing customization is replaced with an empty one, so the branch below
                    // can read OverrideDefaults.
                    resetMfaAction.ParametersCustomization ??= new Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation.ResetMfaSettingsCustomizationDto();
                    // An action with its own settings is checked on those settings alone; if none
                    // of its targets survive, the action is dropped.
                    if (resetMfaAction.ParametersCustomization.OverrideDefaults)
                    {
                        var customization = AdjustResetMfaSettings(resetMfaAction.ParametersCustomization.CustomizedValue);
                        if (customization != null)
                        {
                            resetMfaAction.ParametersCustomization.CustomizedValue = customization;
                        }
                        else
                            return false;
                    }
                    else
                    {
                        // Otherwise the action depends on the configuration's Reset MFA operation,
                        // and without one the action is dropped.
                        var resetMfaOperation = (ResetMfaOperationDto)wholeConfig.Operations.Operations.FirstOrDefault(x => x.Type == OperationType.ResetMfa);
                        if (resetMfaOperation == null)
                            return false;
                        // A disabled operation's parameters were not trimmed during operation
                        // normalization, so they are trimmed here for this action only.
                        if (!resetMfaOperation.Enabled)
                        {
                            var operationSettings = AdjustResetMfaSettings(resetMfaOperation.Parameters);
                            if (operationSettings == null)
                                return false;
                            // If a target was removed, the action gets its own override with the
                            // trimmed settings, and the disabled operation's stored parameters
                            // stay unchanged.
                            if (operationSettings.CanResetInM365 != resetMfaOperation.Parameters.CanResetInM365 || 
                                operationSettings.CanResetInAdaxes != resetMfaOperation.Parameters.CanResetInAdaxes)
                            {
                                resetMfaAction.ParametersCustomization = new Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation.ResetMfaSettingsCustomizationDto
                                {
                                    OverrideDefaults = true,
                                    CustomizedValue = operationSettings
                                };
                            }
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Adjusts individual parameters <see cref="ResetMfaSettingsDto.CanResetInAdaxes"/> and <see cref="ResetMfaSettingsDto.CanResetInM365"/> if they are enabled,
        /// but the corresponding entity type is not present in directory. Also adjusts <see cref="ResetMfaSettingsDto.AllowChoose"/> if the value of one of the previous
        /// parameters has been changed.
        /// </summary>
        /// <returns>New <see cref="ResetMfaSettingsDto"/> if they was changed, the same <paramref name="settings"/> object if no changes in them were made,
        /// and <b>null</b> if both <see cref="ResetMfaSettingsDto.CanResetInM365"/> and <see cref="ResetMfaSettingsDto.CanResetInAdaxes"/> parameters become disabled.</returns>
        private ResetMfaSettingsDto AdjustResetMfaSettings(ResetMfaSettingsDto settings)
        {
            // AllowChoose is kept only when both targets were requested; otherwise it becomes
            // true. For example, M365 true, Adaxes false and AllowChoose false yields AllowChoose
            // true, and so a new object.
            var newAllowChoose = settings.CanResetInM365 && settings.CanResetInAdaxes ? settings.AllowChoose : true;
            // A target survives only if it was requested and is applicable now.
            bool newCanResetInM365 = settings.CanResetInM365 && IsM365MfaApplicable;
            bool newCanResetInAdaxes = settings.CanResetInAdaxes && IsAdaxesMfaApplicable;
            // With both targets gone, callers disable the operation or drop the action.
            if (!newCanResetInM365 && !newCanResetInAdaxes)
                return null;

            // Returning the same instance when nothing changed lets callers keep their current
            // object.
            if (newCanResetInM365 == settings.CanResetInM365 && newCanResetInAdaxes == settings.CanResetInAdaxes && newAllowChoose == settings.AllowChoose)
                return settings;

            // Example: M365 true, Adaxes true, AllowChoose false, with Microsoft 365 not
            // applicable, gives M365 false, Adaxes true, AllowChoose false, because AllowChoose
            // was computed from the original flags.
            return new ResetMfaSettingsDto
            {
                CanResetInM365 = newCanResetInM365,
                CanResetInAdaxes = newCanResetInAdaxes,
                AllowChoose = newAllowChoose,
            };
        }

        #endregion NormalizeAction methods
    }
}
