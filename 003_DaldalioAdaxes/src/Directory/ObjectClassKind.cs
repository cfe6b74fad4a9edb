namespace Daldalio.Adaxes.Directory
{
	/// <summary>
	/// Kind of an object class (RFC 4512).
	/// </summary>
	public enum ObjectClassKind
	{
		Structural = 0,
		Abstract = 1,
		Auxiliary = 2,
	}
}
