using System;

namespace Daldalio.Adaxes.Web.Core.Http;

/// <summary>
/// Marks methods for which the <see cref="HttpRequestState.AdaxesService"/> property is not initialized.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class SkipInitAdaxesServiceAttribute : Attribute
{
}
