/*
 * Base class for snapshot modifiers. It gives a default Priority of 100 and no change tracker, so
 * the provider never re-checks such a modifier's state.
 */
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	public abstract class WebUIConfigurationSnapshotModifier : IWebUIConfigurationSnapshotModifier
	{
		protected const int DefaultPriority = 100;

		public abstract string Id { get; }
		
		public abstract void ModifyConfiguration(WebUIConfigurationSnapshot configuration);

		public virtual int Priority
		{
			get { return DefaultPriority; }
		}

		public virtual IDirectoryChangesTracker GetChangesTracker()
		{
			return null;
		}
	}
}
