/*
 * Mutable bag of inputs for resolving value references: the expression text, the directory object
 * and property name it concerns, the wanted result type, options, custom properties, and handling
 * of invalid references.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

public class ResolveValueReferencesParams
{
	public string Expression { get; set; }

	public IDirectoryObject DirectoryObject { get; set; }

	public string PropertyName { get; set; }

	public DirectoryValueType ResultType { get; set; }

	public ResolveValueReferenceOptions Options { get; set; }

	public IDictionary<string, object> CustomProperties { get; set; }

	public string[] InvalidValueReferences { get; set; }

	public bool ReturnInvalidValueReferences { get; set; }
}
