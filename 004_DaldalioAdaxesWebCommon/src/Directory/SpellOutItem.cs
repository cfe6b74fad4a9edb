namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Define symbol-word pair
	/// </summary>	
	public class SpellOutItem
	{
		/// <summary>
		/// The fields are set only by the constructor, so an instance never changes after it is
		/// built.
		/// </summary>
		private char symbol;
		private string word;

		/// <summary>
		/// Creates a new instance of the <see cref="SpellOutItem"/> class.
		/// </summary>
		/// <param name="symbol">Symbol</param>
		/// <param name="word">Word</param>
		public SpellOutItem(char symbol, string word)
		{
      // The word is stored as given; null or empty is not rejected.
      this.symbol = symbol;
      this.word = word;
		}

		/// <summary>
		/// Symbol, to be pronounced.
		/// </summary>
    public char Symbol
    {
      get { return symbol; }
    }

    /// <summary>
    /// Word to use for selected symbol
    /// </summary>
    public string Word
    {
      get { return word; }
    }
  }
}
