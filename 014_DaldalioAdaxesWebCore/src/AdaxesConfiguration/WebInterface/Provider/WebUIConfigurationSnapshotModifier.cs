/*
 * Base for snapshot modifiers: subclasses supply Id and ModifyConfiguration, while Priority
 * defaults to 100 and GetChangesTracker returns null unless overridden.
 */
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	public abstract class WebUIConfigurationSnapshotModifier : IWebUIConfigurationSnapshotModifier
	{
		protected const int DefaultPriority = 100;

		public abstract string Id { get; }

		public abstract void ModifyConfiguration(WebInterfaceConfigurationBase configuration);

		public virtual int Priority => DefaultPriority;

		public virtual IDirectoryChangesTracker GetChangesTracker()
		{
			return null;
		}
	}
}
