/*
 * Read-only snapshot of when the modifier change trackers were last checked and of the state each
 * tracker reported, keyed by modifier Id. The caller's dictionary is wrapped rather than copied,
 * so later changes to it would show through.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

public class WebUIConfigurationModifiersCache
{
    #region Public

    public WebUIConfigurationModifiersCache(DateTime checkTime, IDictionary<string, object> items)
    {
        if (items == null)
        {
            throw new ArgumentNullException(nameof(items));
        }

        this.checkTime = checkTime;
        this.items = new ReadOnlyDictionary<string, object>(items);
    }

    public DateTime CheckTime => checkTime;

    public ReadOnlyDictionary<string, object> Items => items;

    #endregion

    #region Private

    private readonly DateTime checkTime;
    private readonly ReadOnlyDictionary<string, object> items;

    #endregion
}
