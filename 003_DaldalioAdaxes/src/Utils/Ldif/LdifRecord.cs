using System;

namespace Daldalio.Adaxes.Utils.Ldif
{
	/// <summary>
	/// Implements ldif record
	/// </summary>
	public class LdifRecord
	{
		private readonly string dn;
		private readonly LdifContent content;

		/// <summary>
		/// Creates new instance of the <see cref="LdifRecord"/> class
		/// with the specified <paramref name="dn"/> and <paramref name="content"/>
		/// </summary>
		/// <param name="dn">An <code>LdifRecord</code>'s distinguished name</param>
		/// <param name="content">An <code>LdifRecord</code>'s content</param>
		/// <exception cref="ArgumentNullException">If <paramref name="dn" /> is null or <paramref name="content" /> is null</exception>
		public LdifRecord(string dn, LdifContent content)
		{
			// Both parts are required, so readers and modifiers never see a record without a DN or
			// content.
			if (dn == null)
				throw new ArgumentNullException(nameof(dn));
			if (content == null)
				throw new ArgumentNullException(nameof(content));

			this.dn = dn;
			this.content = content;
		}

		/// <summary>
		/// Gets distinguished name of the ldif record
		/// </summary>
		public string DN
		{
			get
			{
				return dn;
			}
		}

		/// <summary>
		/// Gets ldif record content
		/// </summary>
		public LdifContent Content
		{
			get
			{
				return content;
			}
		}
	}
}
