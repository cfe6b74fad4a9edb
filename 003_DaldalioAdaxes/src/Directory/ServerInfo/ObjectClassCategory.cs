namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Values of the 'objectClassCategory' attribute of class definitions in the AD schema.
	/// </summary>
	public enum ObjectClassCategory
	{
		Structural = 1,
		Abstract = 2,
		Auxiliary = 3,
	}
}
