/*
 * Indexes custom property handlers by the property names they declare and, for a requested set of
 * properties, picks the handlers that apply, in the order they were passed to the constructor.
 * Handlers that declare no names are kept apart and join every non-null request.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Adsi.Utils;

public class CustomPropertyHandlerCollection
{
    private readonly List<CustomPropertyHandler> handlers;
    private readonly Dictionary<string, CustomPropertyHandler> propertyToHandler = new Dictionary<string, CustomPropertyHandler>(StringComparer.OrdinalIgnoreCase);
    private readonly List<CustomPropertyHandler> allPropertiesHandlers = new List<CustomPropertyHandler>();

	#region CustomPropertyHandlerCollection
	public CustomPropertyHandlerCollection(params CustomPropertyHandler[] handlers)
	{
		if (handlers == null)
		{
			throw new ArgumentNullException("handlers");
		}

		foreach (CustomPropertyHandler handler in handlers)
		{
			IEnumerable<string>? propertyNames = handler.GetPropertyNames();

            // A null name list marks a handler that applies to all properties.
            if (propertyNames == null)
			{
				this.allPropertiesHandlers.Add(handler);
				continue;
			}
			
			foreach (var property in propertyNames)
			{
				// When two handlers list the same property, the later one replaces the earlier, so
				// only the later one is ever selected for that name.
				this.propertyToHandler[property] = handler;
			}
		}

		this.handlers = new List<CustomPropertyHandler>(handlers);
	}

	public List<CustomPropertyHandler> GetHandlers(IEnumerable<string> properties)
	{
		// A null request yields an empty list, without even the all-properties handlers.
		if (properties == null)
		{
			return new List<CustomPropertyHandler>();
		}

		HashSet<CustomPropertyHandler> selectedHandlers = new HashSet<CustomPropertyHandler>(this.allPropertiesHandlers);
		foreach (var property in properties)
		{
            if (this.propertyToHandler.TryGetValue(property, out CustomPropertyHandler? handler) && !selectedHandlers.Contains(handler))
            {
                selectedHandlers.Add(handler);
            }
		}

		//optimization for default case
		if (selectedHandlers.Count == 1)
		{
			return new List<CustomPropertyHandler>(selectedHandlers);
		}

		List<CustomPropertyHandler> result = new List<CustomPropertyHandler>(selectedHandlers.Count);

		// Walking the constructor list restores its order; for example, handlers A (all
		// properties), B and C, selected as {C, A}, come back as [A, C].
		foreach (var handler in this.handlers)
		{
			if (selectedHandlers.Contains(handler))
			{
				result.Add(handler);
			}
		}

		return result;
	}
	#endregion
}
