/*
 * Base for configuration modifiers: subclasses supply an Id and the in-place change, and by
 * default they get priority 100 and no changes tracker, so the provider stores no snapshot for
 * them.
 */
#nullable disable

using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

public abstract class WebUIConfigurationModifier : IWebUIConfigurationModifier
{
    #region Public

    public abstract string Id { get;  }

    public abstract void ModifyConfiguration(
        WebInterfaceConfigurationBase configuration);

    public virtual int Priority => DefaultPriority;

    public virtual IDirectoryChangesTracker GetChangesTracker()
    {
        return null;
    }

    #endregion

    #region Protected

    protected const int DefaultPriority = 100;

    #endregion
}
