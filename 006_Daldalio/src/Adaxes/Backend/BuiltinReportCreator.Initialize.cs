using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;


namespace Daldalio.Adaxes.Backend
{
    #region Reports

    /// <summary>
    /// Subclasses supply the container name, description and optional base creator that decide
    /// where the report is placed.
    /// </summary>
    internal abstract partial class BuiltinReportCreator : BuiltinConfigObjectCreator
    {
        public override void InitializeBuiltinObject(Guid configObjectGuid)
        {
            IADsContainer customParentContainer;
            try
            {
                customParentContainer = CreateCustomParentContainer();
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown, so one broken report does not stop the
                // initialization of other built-in objects.
                LogCreateBuiltinObjectError(ex, 2013,
                    new object[]{ ParentContainerName });
                // Without a parent container the report cannot be placed, so creation stops here
                // after logging error 2013.
                return;
            }

            try
            {
                // The report is added only when no "Reports" object with this GUID exists, so
                // repeated initialization does not create duplicates.
                if (!IsBuiltinObjExist("Reports", configObjectGuid))
                    CreateBuiltinObject(customParentContainer, configObjectGuid, Name, null);
            }
            catch (Exception ex)
            {
                LogCreateBuiltinObjectError(ex, 2005,
                    new object[] { Name });
            }
        }

        protected override IADsContainer CreateCustomParentContainer()
        {
            AdsPath parentPath;
            // if the container has parent container we'll get it's ADs path.
            BuiltinReportCreator baseCreator = BaseParentContainer;
            if (baseCreator != null)
                parentPath = ((IAdmObject)baseCreator.CreateCustomParentContainer()).ObjectInfo.Path;

            // else custom container has not a parent  - using a backend container as a parent
            else
                parentPath = BackendInfo.GetContainerPath("Reports");

            // create the actual custom container.
            return CreateParentContainer(ParentContainerName, ParentContainerDescription,
                "container", parentPath);
        }


        #region ParentContainer properties

        // This container will be created always as a child of the custom containers tree.
        // Still if the parent container of the custom container itself is also a custom container, 
        // it will be created first and then used as the target for this one.

        protected abstract string ParentContainerName { get; }
        protected abstract string ParentContainerDescription { get; }
        protected abstract BuiltinReportCreator BaseParentContainer { get; }

        #endregion


        public virtual bool ForEveryone { get { return true; } }

        internal const string ParamNameGuestAccountsEnabledOnly = "param-EnabledOnly";
        internal const string ParamNameHideDisabledAndExpired = "param-HideDisabledAndExpired";
        /// <summary>
        /// This shares its value with ParamNameHighlightEnabledComputers, so both resolve to the
        /// same parameter name.
        /// </summary>
        internal const string ParamNameHighlightUsersWhoCanLogIn = "param-Highlight";
        internal const string ParamNameHighlightEnabledComputers = "param-Highlight";
        internal const string ParamNameShowSystemGroups = "param-ShowSystemGroups";

        private const string defaultSeparator = "|";
    }

    #endregion
}
