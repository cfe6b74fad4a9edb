/*
 * Handles the "Prolong" client callback. It takes an array of data ids as strings and extends the
 * idle lifetime of each matching entry in the shared cross-page data cache. Nothing is returned to
 * the client.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Daldalio.Adaxes.Web.Common
{
    public class CrossPageDataCallbackRequestHandler : CallbackRequestHandler
    {
        public const string Key = "CrossPageDataHandler";

        protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
        {
            return new CallbackRequestOperationExecutor[]
            {
                new ProlongDataLifetimeExecutor()
            };
        }

        private class ProlongDataLifetimeExecutor : CallbackRequestOperationExecutor
        {
            private const string operationName = "Prolong";

            private const string idsArgumentName = "Ids";

            public override string OperationName
            {
                get { return operationName; }
            }

            public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
            {
                string[] idsAsStrings = GetArgument<string[]>(arguments, idsArgumentName, true);

                foreach (string idAsString in idsAsStrings)
                {
                    // new Guid throws FormatException on a malformed id. Ids are handled in order,
                    // so those before a bad one are already prolonged.
                    Guid id = new Guid(idAsString);

                    CrossPageDataManager.Instance.ProlongDataLifetime(id);
                }

                return null;
            }
        }
    }
}
