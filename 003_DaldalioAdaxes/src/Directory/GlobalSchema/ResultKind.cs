namespace Daldalio.Adaxes.Directory.GlobalSchema
{
	/// <summary>
	/// Form in which attributes found by a schema query are returned.
	/// </summary>
	internal enum ResultKind
	{
		Object = 0,
		Guid = 1,
		Oid = 2,
	}
}
