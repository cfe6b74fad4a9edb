using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	/// <summary>
	/// A base class for types in the SPMLv2 schema that extends "queryClauseType".
	/// </summary>
	public abstract class QueryClause : Extensible
	{
	}
}
