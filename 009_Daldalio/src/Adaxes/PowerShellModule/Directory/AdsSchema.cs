namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	/// <summary>
	/// The directory schema as seen by the module's connections; one instance serves all of them.
	/// </summary>
	public sealed class AdsSchema
	{
		private static readonly AdsSchema instance = new AdsSchema();

		private AdsSchema()
		{
		}

		public static AdsSchema Instance
		{
			get { return instance; }
		}
	}
}
