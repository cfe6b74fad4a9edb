/*
 * List box of Exchange configuration policies of a single type, which passes that type as a
 * "Policy" argument to its "LoadPolicy" callback.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class PolicyListBox : ExchangeConfigObjectListBox
    {
        private string policyType;
        protected override string CallbackOperationName
        {
            get { return "LoadPolicy"; }
        }
        public PolicyListBox(string policyType)
            : base()
        {
            // A null or empty type is rejected before the size or any other state is set.
            ExceptionHelper.ThrowIfNullOrEmpty(policyType, "policyType");

            this.Width = 530;
            this.Height = 150;

            this.policyType = policyType;

        }

        protected override void AddCallbackOperationArguments(IDictionary<string, object> arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }
            base.AddCallbackOperationArguments(arguments);
            // Added after the base arguments. IDictionary.Add throws ArgumentException if a
            // "Policy" key is already present.
            arguments.Add("Policy", this.policyType);
        }


    }
}
