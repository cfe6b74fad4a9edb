/*
 * Groups Web UI actions under a display name with an enabled flag. The actions are exposed as a
 * read-only collection built once in the constructor.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts
{
    using System;
    using System.Collections.ObjectModel;

    public class ActionGroup
    {
        private readonly bool enabled;

        private readonly string displayName;

        private ReadOnlyCollection<WebUIAction> actions;

        public ActionGroup(bool enabled, string displayName, WebUIAction[] actions)
        {
            this.enabled = enabled;
            this.displayName = displayName;
            // A null array becomes an empty collection, so Actions is never null.
            // ReadOnlyCollection wraps the given array without copying it, so later changes to
            // that array remain visible through Actions.
            this.actions = new ReadOnlyCollection<WebUIAction>(actions ?? Array.Empty<WebUIAction>());
        }

        public bool Enabled
        {
            get { return this.enabled; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
        }

        public ReadOnlyCollection<WebUIAction> Actions
        {
            get { return this.actions; }
        }
    }
}
