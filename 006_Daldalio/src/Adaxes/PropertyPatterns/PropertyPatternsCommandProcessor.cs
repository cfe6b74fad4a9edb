/*
 * Plugs property-pattern handling into the command pipeline. On start it ensures the pattern
 * container exists and is registered, then runs the upgrade migrations in order, and on shutdown
 * it unregisters that container. Before a create or set-properties command runs, it hands the
 * command to a PropertyPatternApplier, except for schema and RootDSE targets; nothing happens
 * after commands.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PropertyPatterns
{
    public class PropertyPatternsCommandProcessor : ICommandProcessor
    {
        private static readonly Guid id = new Guid("{D100194F-59B6-4d84-ACC5-B171335715F6}");

        #region ICommandProcessor Members

        public Guid Id => id;

        string ICommandProcessor.Name
        {
            get { return Name; }
        }

        /// <summary>
        /// The container is ensured first. If that fails, InitializationException is thrown and
        /// neither migration runs.
        /// </summary>
        public void Init(InitializationContext context)
        {
            InitContainer();

            PropertyPatternMigrator.MigrateTo2022(context);
            PropertyPatternMigrator.MigrateTo20262(context);
        }

        public void Shutdown()
        {
            // Uses the same registration name that InitContainer registers.
            WellKnownContainerManager.UnregisterWellKnownContainer("PropertyPatterns");
        }

        public void Preprocess(ICommand command)
        {
            // A null command throws, and any action other than create or set properties returns at
            // once.
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            //  update attribute values in object when setting properties or creting the object;
            if (!command.Action.IsOperationOfType(command.TargetObject, "set properties")
                && !command.Action.IsOperationOfType(command.TargetObject, "create"))
            {
                return;
            }

            // Schema and RootDSE paths are skipped; every other path type reaches the applier.
            switch (command.TargetObject.AsNonPipelined().ObjectInfo.Path.PathType)
            {
                case AdsPathType.Schema:
                case AdsPathType.RootDse:
                    return;
            }
            var applier = new PropertyPatternApplier(command);
            applier.Apply();
        }

        public void Postprocess(ICommand command)
        {
        }

        #endregion

        protected internal static string Name => Strings.CommandProcessorNamePropertyPatterns;

        /// <summary>
        /// Wraps any failure in InitializationException with a message naming the Property Patterns
        /// container, keeping the original exception as the inner exception.
        /// </summary>
        private static void InitContainer()
        {
            try
            {
                WellKnownContainerManager.EnsureExistsAndRegistered(
                    BackendInfo.GetContainerPath("PropertyPatterns"),
                    "adm-PropertyPatternContainer",
                    BackendStrings.BackendContainerDescriptionPropertyPatterns,
                    "PropertyPatterns");
            }
            catch (Exception e)
            {
                var message = ExceptionHelper.FormatMessage(
                    Strings.ErrorFailedToCreateContainerTemplate,
                    FormattedMessageUtils.EncloseConfigObjectName("CN=Property Patterns"));
                throw new InitializationException(message, e);
            }
        }
    }
}
