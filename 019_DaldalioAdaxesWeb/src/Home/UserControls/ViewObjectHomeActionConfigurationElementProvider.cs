/*
 * Supplies the viewer configuration element of a view-object home action, and can rebuild itself
 * from a string key. One constructor wraps an action directly. The other parses providerData as a
 * Guid and looks the action up through HomeActionManager. ProviderData returns the action id, so
 * the value it produces can be fed back into that second constructor.
 */
using System;
using System.Configuration;
using System.Globalization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Home.UserControls
{
    [ConfigurationElementProvider("ViewObjectActionProvider")]
    public class ViewObjectHomeActionConfigurationElementProvider : ConfigurationElementProvider
    {
        /// <summary>
        /// Matches the name given in the class attribute and is returned as ProviderKey.
        /// </summary>
        private const string key = "ViewObjectActionProvider";

        private ViewObjectHomeAction action;

        public ViewObjectHomeActionConfigurationElementProvider(ViewObjectHomeAction action)
        {
            this.action = action;
        }

        public ViewObjectHomeActionConfigurationElementProvider(string providerData, IHttpContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(providerData, "providerData");

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Throws FormatException if providerData is not a Guid; the cast below throws if the
            // id belongs to a different action type.
            var id = new Guid(providerData);

            this.action = (ViewObjectHomeAction)HomeActionManager.GetInstance(context).GetAction(id);
        }

        public override string ProviderKey
        {
            get { return key; }
        }

        public override string ProviderData
        {
            // An empty format string gives the standard hyphenated Guid form, which the Guid
            // constructor parses back.
            get { return this.action.Id.ToString(string.Empty, CultureInfo.InvariantCulture); }
        }

        public override ConfigurationElement GetElement()
        {
            return this.action.ViewerConfigElement;
        }
    }
}
