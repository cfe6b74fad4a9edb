/*
 * Base for configuration modifiers. Subclasses supply Id and ModifyConfiguration, and inherit a
 * priority of 100 and no changes tracker unless they override them.
 */
using Daldalio.Adaxes.Web.Common.Configuration.Provider;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public abstract class WebUIConfigurationModifier : IWebUIConfigurationModifier
    {
        protected const int DefaultPriority = 100;

        public abstract string Id { get; }

		public virtual int Priority { get { return DefaultPriority; } }

        /// <summary>
        /// Null means this modifier has no changes tracker.
        /// </summary>
        public virtual IDirectoryChangesTracker GetChangesTracker()
        {
            return null;
        }

        public abstract void ModifyConfiguration(WebUIConfiguration configuration);
    }
}
