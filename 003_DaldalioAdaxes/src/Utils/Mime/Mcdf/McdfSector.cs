namespace Daldalio.Adaxes.Utils.Mime.Mcdf
{
	/// <summary>
	/// Sector ids at or above MAX_REGULAR_SECTOR mark chain state, not a sector position.
	/// </summary>
	internal class McdfSector
	{
		public const uint MAX_REGULAR_SECTOR = 0xFFFFFFFA;
		public const uint DI_FAT_SECTOR = 0xFFFFFFFC; // Indicate the SecID is DI FAT
		public const uint FAT_SECTOR = 0xFFFFFFFD; // Indicate the SecID is a FAT
		public const uint END_OF_CHAIN = 0xFFFFFFFE; // Indicate the end of this sector chain
		public const uint FREE_SECTOR = 0xFFFFFFFF; // Indicate the sector in a FAT is free
	}
}
