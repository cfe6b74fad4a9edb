namespace Daldalio.Adaxes.Models.DisplayData
{
	/// <summary>
	/// One item of an operation's display data, given as XML.
	/// </summary>
	public class OperationItemDto
	{
		public string Xml { get; set; }
	}
}
