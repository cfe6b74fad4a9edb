/*
 * Escapes and unescapes percent signs in value-reference text by doubling them, and provides one
 * shared instance for callers.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.ValueReferences;

namespace Daldalio.Adaxes.Adsi.ValueReferences
{
	/// <summary>
	/// Represents the implementation of IAdmValueReferenceUtils.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("10DBC15B-54AF-453D-B69E-087A59E77BCB")]
	[SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification = "The class is a part of ADSI instances. It cannot be created on its own.")]
	public class AdmValueReferenceUtils : IAdmValueReferenceUtils
	{
		#region Static members

		/// <summary>
		/// Created once when the type is initialized and returned by Instance.
		/// </summary>
		private static AdmValueReferenceUtils instance = new AdmValueReferenceUtils();

		/// <summary>
		/// Returns the instance of AdmValueReferenceUtils class.
		/// </summary>
		public static AdmValueReferenceUtils Instance
		{
			get { return instance; }
		}

		#endregion

		public string Escape(string str)
		{
			if (str == null)
			{
				throw new System.ArgumentNullException("str");
			}

			var sb = new System.Text.StringBuilder(str.Length);
			foreach (var c in str)
			{
				if (c == '%')
				{
					// Each percent sign is doubled, so "50%" becomes "50%%".
					sb.Append('%', 2);
				}
				else
				{
					sb.Append(c);
				}
			}

			return sb.ToString();
		}

		public string Unescape(string str)
		{
			if (str == null)
			{
				throw new System.ArgumentNullException("str");
			}

			var sb = new System.Text.StringBuilder(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				var curChar = str[i];
				sb.Append(curChar);

				// A pair "%%" collapses to one "%", while a lone "%" is kept. For example, "a%%%b"
				// becomes "a%%b": the first two signs merge, and the third is followed by 'b' so
				// it is kept as is.
				if (curChar == '%' && i < str.Length - 1 && str[i + 1] == '%')
				{
					i++;
				}
			}
			return sb.ToString();
		}
	}
}
