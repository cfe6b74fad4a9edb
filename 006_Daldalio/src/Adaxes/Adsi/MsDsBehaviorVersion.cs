namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Version level for a forest or domain controller.
	/// </summary>
	/// <seealso href="https://msdn.microsoft.com/en-us/library/cc223779.aspx"/>
	internal enum MsDsBehaviorVersion : int
	{
		/// <summary>
		/// The integer values are fixed by the msDS-Behavior-Version attribute. Keep them unchanged
		/// when adding levels.
		/// </summary>
		Windows2000 = 0,
		Windows2003Interim = 1,
		Windows2003 = 2,
		Windows2008 = 3,
		Windows2008R2 = 4,
		Windows2012 = 5,
		Windows2012R2 = 6,
		Windows2016 = 7
	};
}
