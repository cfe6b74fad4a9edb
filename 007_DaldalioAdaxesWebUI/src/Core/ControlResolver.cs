namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI;

    /// <summary>
    /// Provides a way to run custom FindControl algorithm
    /// </summary>
    internal class ControlResolver
    {
        private Control owner;
        /// <summary>
        /// Only successful lookups are cached, so an ID that was not found is searched for again on
        /// every call.
        /// </summary>
        private Dictionary<string, Control> cache = new Dictionary<string, Control>();

        /// <summary>
        /// Raises when there was an attempt to resolve a control 
        /// and standard FindControl algorithm returned null
        /// </summary>
        public event EventHandler<ResolveControlEventArgs> ControlIsNotResolved;

        /// <summary>
        /// Creates a new instance of <see cref="ControlResolver"/>.
        /// </summary>
        /// <param name="owner">
        /// The control-owner of the resolver. Standatd FindControl method will be called on this control first.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="owner"/> is a null reference.
        /// </exception>
        public ControlResolver(Control owner)
        {
            if (owner == null) throw new ArgumentNullException("owner");
            
            this.owner = owner;
        }

        /// <summary>
        /// Find a server control with specified ID.
        /// </summary>
        /// <param name="controlID">
        /// The ID of the server control
        /// </param>
        /// <returns>
        /// The specified control or null if a control with never such ID exists on the page.
        /// </returns>
        public Control Resolve(string controlID)
        {
            Control control;

            // A null controlID throws here, because Dictionary does not accept null keys.
            if (cache.TryGetValue(controlID, out control))
            {
                return control;
            }

            control = this.owner.FindControl(controlID);

            // if control was not found within owner, search up the naming container tree

            for (var container = this.owner.NamingContainer; control == null && container != null; container = container.NamingContainer)
            {
                control = container.FindControl(controlID);
            }

            if (control == null)
            {
                // it seems that control was not found -> fire an event and give it a last chance
                var args = new ResolveControlEventArgs(controlID);
                // Event handlers get a last chance to supply the control; whatever they set on
                // args.Control is cached like any other found control.
                this.OnControlIsNotResolved(args);
                control = args.Control;
            }

            if (control != null)
            {
                cache[controlID] = control;
            }

            return control;
        }

        private void OnControlIsNotResolved(ResolveControlEventArgs args)
        {
            var handler = ControlIsNotResolved;

            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
