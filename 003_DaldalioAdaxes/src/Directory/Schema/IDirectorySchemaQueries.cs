using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Queries over a directory schema that walk class hierarchies and content rules, optionally
	/// limited to one forest.
	/// </summary>
	public interface IDirectorySchemaQueries
	{
		ISet<string> CollectSuperiors(string objectClassName);

		ObjectClass[] CollectPossiblePossibleInferiors(string objectClassName, Func<ObjectClass, bool> predicate);

		ISet<string> CollectAttributes(string objectClassName, QueryAttributeOptions options);

		ISet<string> CollectAttributes(string[] objectClassNames, QueryAttributeOptions options);

		bool IsInAttributes(string objectClassName, string attributeName, QueryAttributeOptions options);

		ObjectClass GetMainObjectClass(string[] objectClassNames);

		IReadOnlyList<ObjectClass> CollectObjectClassesWithAttribute(string attributeName);
	}
}
