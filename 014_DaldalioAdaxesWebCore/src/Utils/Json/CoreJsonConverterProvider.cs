/*
 * Appends this project's four JSON converters to a list the caller supplies, such as the one
 * JsonSerializerInitializer assembles from its providers.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Core.Utils.Json
{
	/// <summary>
	/// Provides default json converter for 'web-core' project
	/// </summary>
	public class CoreJsonConverterProvider : JsonConverterProvider
	{
		/// <inheritdoc/>
		public override void AddConverters(IList<JsonConverter> container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}

			// The converters are appended at the end, so any converter already in the list comes
			// first and wins with Json.NET's first-match lookup.
			container.Add(new ValueReferenceExpressionJsonConverter());
			container.Add(new ListViewSelectItemCriteriaConverter());
			container.Add(new ListViewItemFilterJsonConverter());
			container.Add(new SecuritySensitiveDataJsonConverter());
		}
	}
}
