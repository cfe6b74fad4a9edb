/*
 * Contract for a grid column: its name, title, relative width weight, client parameters, whether
 * it is selective, and the properties it needs loaded.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    public interface IGridColumn
    {
        IDictionary<string, object> ClientParameters { get; }

        bool IsSelective { get; }

        string Name { get; }

        string Title { get; }

        int WidthWeight { get; }

        String[] GetRequiredProperties();
    }
}
