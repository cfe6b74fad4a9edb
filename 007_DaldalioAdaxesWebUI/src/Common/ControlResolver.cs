using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
    /// <summary>
    /// Finds controls by ID, first in the owner, then in each enclosing naming container outward,
    /// and then through an event.
    /// </summary>
    internal sealed class ControlResolver
    {
        private Control owner;
        private Dictionary<string, Control> cache = new Dictionary<string, Control>();

        public ControlResolver(Control owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.owner = owner;
        }

        public Control Resolve(string controlID)
        {
            Control control;

            // Only hits are cached, so a later lookup of an ID that was not found searches again.
            if (!cache.TryGetValue(controlID, out control))
            {
                control = owner.FindControl(controlID);

                if (control == null)
                {
                    // Walks outward one naming container at a time until a match is found or the
                    // page root is passed.
                    for (Control namingContainer = owner.NamingContainer; control == null && namingContainer != null; control = namingContainer.FindControl(controlID), namingContainer = namingContainer.NamingContainer)
                    {
                    }
                }

                // First, if the control wasn't in the cache and
                // wasn't resolved then let's fire special event about it and
                // let someone to resolve the control

                if (control == null)
                {
                    ResolveControlEventArgs args = new ResolveControlEventArgs(controlID);
                    OnControlIsNotResolved(args);
                    control = args.Control;
                }

                // Only after all attempts to found the control 
                // we put it to the local cache.
                // If a user has returned a null object then 
                // the control wouldn't put into the local cache
                // and next resolving process for this control ID
                // will fire the event ControlIsNotResolved

                if (control != null)
                {
                    cache[controlID] = control;
                }
            }

            return control;
        }

        private void OnControlIsNotResolved(ResolveControlEventArgs args)
        {
            if (ControlIsNotResolved != null)
            {
                ControlIsNotResolved(this, args);
            }
        }

        public event EventHandler<ResolveControlEventArgs> ControlIsNotResolved;
    }
}
