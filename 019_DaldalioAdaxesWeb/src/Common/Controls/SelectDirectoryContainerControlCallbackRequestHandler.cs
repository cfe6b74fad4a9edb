/*
 * Handles client callbacks for the directory container selection control through one operation,
 * "SaveMode". It stores the mode the user chose, under a client-supplied persist key, in that
 * user's UI settings. Nothing is returned to the client.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class SelectDirectoryContainerControlCallbackRequestHandler : CallbackRequestHandler
    {
        public const string Key = "SelectDirectoryContainerControlRequestHandler";

        protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
        {
            return new CallbackRequestOperationExecutor[]
                {
                    new SaveModeOperationExecutor(),
                };
        }

        private class SaveModeOperationExecutor : CallbackRequestOperationExecutor
        {
            private const string operationName = "SaveMode";

            private const string persistKeyArgumentName = "PersistKey";
            private const string modeArgumentName = "Mode";

            public override string OperationName
            {
                get { return operationName; }
            }

            /// <summary>
            /// Both arguments are read by name from the callback's argument dictionary; the mode
            /// arrives as text.
            /// </summary>
            public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
            {
                if (arguments == null)
                    throw new ArgumentNullException("arguments");

                if (context == null)
                    throw new ArgumentNullException("context");

                string persistKey = GetArgument<string>(arguments, persistKeyArgumentName, true);

                string modeAsString = GetArgument<string>(arguments, modeArgumentName, true);
                // Enum.Parse is case-sensitive here. An unknown name throws ArgumentException,
                // while a numeric string parses even if no member has that value.
                SelectDirectoryContainerMode mode = (SelectDirectoryContainerMode)Enum.Parse(
                    typeof(SelectDirectoryContainerMode), modeAsString);

                // A persister is built for each call, bound to this request's context, so the
                // settings saved are the current user's.
                SelectDirectoryContainerControlModePersister modePersister =
                    new SelectDirectoryContainerControlModePersister(context);

                modePersister.SaveMode(persistKey, mode);

                return null;
            }
        }
    }
}
