/*
 * Immutable pair of a state name and its parameter dictionary, which LegacyUrlConverter returns
 * when it translates a legacy page.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Core.Controllers
{
    public class StateData
    {
        private string state;
        private Dictionary<string, object> parameters;

        /// <summary>
        /// Both arguments are stored without null checks, and Parameters returns the same
        /// dictionary instance, so callers can still change its contents.
        /// </summary>
        public StateData(string state, Dictionary<string, object> parameters)
        {
            this.state = state;
            this.parameters = parameters;
        }

        public string State
        {
            get { return state; }
        }

        public Dictionary<string, object> Parameters
        {
            get { return parameters; }
        }
    }
}
