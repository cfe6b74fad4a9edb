/*
 * Collects the ids of objects that a save run created or restored; both sets ignore case, so "ABC"
 * and "abc" count as one id.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	internal class SaveDirectoryObjectResult
	{
		public HashSet<string> CreatedObjectIds { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		public HashSet<string> RestoredObjectIds { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
	}
}
