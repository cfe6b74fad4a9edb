namespace Daldalio.Adaxes.Web.Home
{
    using System;
    using System.Configuration;
    using System.Collections.ObjectModel;
    using System.Globalization;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Web.Configuration.Home;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Resources;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents a custom command operation available in Adaxes web interface.
    /// </summary>
    public class CustomCommandHomeAction : TargetObjectSimpleHomeAction
    {
        #region variables

        private CustomCommandInfo customCommandInfo;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCommandHomeAction"/> class using the specified configuration element.
        /// </summary>
        /// <param name="actionElement">The configuration element containing home action parameters.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <exception cref="ArgumentNullException">Either <paramref name="actionElement"/> or <paramref name="context"/> is a <see langword="null"/> reference.</exception>
        /// <exception cref="ConfigurationErrorsException">Some action settings are invalid.</exception>
        public CustomCommandHomeAction(CustomCommandHomeActionElement actionElement, IHttpContext context)
            : base(actionElement, context)
        {
            if (actionElement == null)
            {
                throw new ArgumentNullException("actionElement");
            }

            // Throws ConfigurationErrorsException when the configured command ID matches no
            // fetched custom command.
            this.customCommandInfo = GetCustomCommandInfo(actionElement.CustomCommandId, context);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCommandHomeAction"/> class with the specified 
        /// id, name, target selection info and custom command info.
        /// </summary>
        /// <param name="id">The action id.</param>
        /// <param name="name">The action name.</param>
        /// <param name="targetObjectSelectionInfo">The target object selection info.</param>
        /// <param name="customCommandInfo">The custom command info.</param>
        internal CustomCommandHomeAction(Guid id, string name, TargetObjectSelectionInfo targetObjectSelectionInfo, CustomCommandInfo customCommandInfo)
            : base(id, name, targetObjectSelectionInfo)
        {
            if (customCommandInfo == null)
            {
                throw new ArgumentNullException("customCommandInfo");
            }

            this.customCommandInfo = customCommandInfo;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets information about the action's icon.
        /// </summary>
        public override OperationIconInfo IconInfo
        {
            get
            {
                // A command with its own icon index uses a custom icon; otherwise the base action
                // icon is kept.
                if (true == this.customCommandInfo.IconIndex.HasValue)
                {
                    return new OperationIconInfo(OperationIconType.Custom, this.customCommandInfo.IconIndex.Value);
                }
                else
                {
                    return base.IconInfo;
                }
            }
        }

        /// <summary>
        /// Gets the title of the select target object control.
        /// </summary>
        public override string SelectTargetObjectControlTitle
        {
            get
            {
                string selectTargetObjectControlTitleTemplate;
                if (this.AllowMultipleSelection)
                {
                    selectTargetObjectControlTitleTemplate = Strings.SelectObjectsCustomCommandTemplate;
                }
                else
                {
                    selectTargetObjectControlTitleTemplate = Strings.SelectObjectCustomCommandTemplate;
                }

                // The command name fills the format placeholder of the localized title template.
                return string.Format(CultureInfo.CurrentCulture, selectTargetObjectControlTitleTemplate, this.customCommandInfo.Name);
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Gets this action's LDAP filter for searching objects while selecting the target objects.
        /// </summary>
        /// <returns>A string containing an LDAP filter.</returns>
        protected override string GetActionSpecificSearchObjectFilter()
        {
            // Only objects of the types the custom command applies to are offered for selection.
            return FilterBuilder.CreateObjectTypesFilter(this.customCommandInfo.ObjectTypes);
        }

        /// <summary>
        /// Executes the action's operation.
        /// </summary>
        /// <param name="targetObject">The target object on which the operation is to be performed.</param>
        /// <returns>An <see cref="OperationResult"/> that represents the result of the operation.</returns>
        public override OperationResult Execute(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            // The text output of the call is discarded; only the OperationResult reaches the
            // caller.
            string result;
            return AdsiHelper.ExecuteCustomCommand(targetObject, this.customCommandInfo.Id, out result);
        }

        /// <summary>
        /// Gets the custom command information corresponding to the specified custom command ID.
        /// </summary>
        /// <param name="customCommandId">The ID of the custom command.</param>
        /// <param name="context">The current HTTP context.</param>
        /// <returns>A custom command info.</returns>
        /// <exception cref="ConfigurationErrorsException">Unable to find a custom command with a corresponding custom command ID.</exception>
        private static CustomCommandInfo GetCustomCommandInfo(Guid customCommandId, IHttpContext context)
        {
            // Commands are fetched anew on every call; a linear scan suffices to find one by ID.
            ReadOnlyCollection<CustomCommandInfo> customCommands = CustomCommandInfo.FetchCustomCommands(context);

            foreach (CustomCommandInfo customCommand in customCommands)
            {
                // Stored IDs are strings, so each is parsed into a Guid before comparison; a
                // malformed ID throws FormatException.
                if (customCommandId == new Guid(customCommand.Id))
                {
                    return customCommand;
                }
            }

            throw new ConfigurationErrorsException(Strings.ErrorCustomCommandNotExist);
        }
        #endregion
    }
}
