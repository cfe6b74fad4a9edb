namespace Daldalio.Adaxes.Web.Common
{
			using System;

using Daldalio.Adaxes.Utils;

	/// <summary>
	/// Represents directory object icons. Can be cast to string type.
	/// </summary>
	public sealed class DirectoryObjectIcons
	{
		/// <summary>
		/// Stock icons.
		/// </summary>
		public static readonly DirectoryObjectIcons UnknownObjectIcons = new DirectoryObjectIcons("unknown.small.png", "unknown.small.busy.png", "unknown.big.png");


		/// <summary>
		/// The three names are set once in the constructor and are never null or empty.
		/// </summary>
		private readonly string small;
		private readonly string busy;
		private readonly string big;


		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryObjectIcons"/> class.
		/// </summary>
		/// <param name="small">File name of a 16x16 icon.</param>
		/// <param name="busy">File name of a 16x16 busy icon.</param>
		/// <param name="big">File name of a 32x32 icon.</param>
		/// <exception cref="ArgumentNullException"><paramref name="small"/>, <paramref name="busy"/> or <paramref name="big"/> are empty.</exception>
		public DirectoryObjectIcons(string small, string busy, string big)
		{
			// Each name is checked so that no icon property can return an empty file name.
			ExceptionHelper.ThrowIfNullOrEmpty(small, "small");
			ExceptionHelper.ThrowIfNullOrEmpty(busy, "busy");
			ExceptionHelper.ThrowIfNullOrEmpty(big, "big");

			this.small = small;
			this.busy = busy;
			this.big = big;
		}


		/// <summary>
		/// 16x16 icon file name.
		/// </summary>
		public string Small
		{
			get
			{
				return this.small;
			}
		}

		/// <summary>
		/// 16x16 busy icon file name.
		/// </summary>
		public string Busy
		{
			get
			{
				return this.busy;
			}
		}

		/// <summary>
		/// 32x32 icon file name.
		/// </summary>
		public string Big
		{
			get
			{
				return this.big;
			}
		}
	}
}
