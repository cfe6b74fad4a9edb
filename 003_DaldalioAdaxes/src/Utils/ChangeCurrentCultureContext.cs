using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Supports the culture substituting
	/// for target statement callback / method / loop.
	/// </summary>
	public sealed class ChangeCurrentCultureContext : IDisposable
	{
		// The culture that was current before substitution.
		private readonly CultureInfo origCurrentCulture;
		// The UI culture that was current before substitution.
		private readonly CultureInfo origCurrentUICulture;

		#region Ctors
		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeCurrentCultureContext"/> class,
		/// stores and substitutes the existing culture for the specified values.
		/// </summary>
		/// <param name="currentCulture">
		/// A culture that is substituted for the current culture.
		/// </param>
		/// <param name="currentUICulture">
		/// A culture that is substituted for the current culture.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="currentCulture"/> or <paramref name="currentUICulture"/>
		/// is <see langword="null"/>.
		/// </exception>
		public ChangeCurrentCultureContext(CultureInfo currentCulture, CultureInfo currentUICulture)
		{
			if (currentCulture == null)
			{
				throw new ArgumentNullException("currentCulture");
			}
			if (currentUICulture == null)
			{
				throw new ArgumentNullException("currentUICulture");
			}

			// The current cultures are saved before switching, so Dispose puts back exactly what
			// was in effect on this thread.
			this.origCurrentCulture = Thread.CurrentThread.CurrentCulture;
			this.origCurrentUICulture = Thread.CurrentThread.CurrentUICulture;

			Thread.CurrentThread.CurrentCulture = currentCulture;
			Thread.CurrentThread.CurrentUICulture = currentUICulture;
		}
		#endregion Ctors

		/// <summary>
		/// Restores the previously detected culture.
		/// </summary>
		public void Dispose()
		{
			// Dispose must run on the thread that created the context, since it writes to the
			// current thread's cultures.
			Thread.CurrentThread.CurrentCulture = this.origCurrentCulture;
			Thread.CurrentThread.CurrentUICulture = this.origCurrentUICulture;
		}

		/// <summary>
		/// Creates temporary culture settings instance which sets culture to the default one.
		/// </summary>
		/// <returns>
		/// A context that replaces the current culture with the default one.
		/// </returns>
		public static ChangeCurrentCultureContext ResetToDefault()
		{
			// When no default thread culture has been set for the application domain, the
			// installed UI culture is used for both the culture and the UI culture.
			return new ChangeCurrentCultureContext(CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.InstalledUICulture,
				CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.InstalledUICulture);
		}

		/// <summary>
		/// Creates temporary culture settings instance which sets culture dependig on the specified object.
		/// </summary>
		/// <param name="admObj">
		/// A source for culture retrieving.
		/// </param>
		/// <returns>
		/// The context or <see langword="null"/> when culture is not setup or wrong.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="admObj"/> is <see langword="null"/>.
		/// </exception>
		public static ChangeCurrentCultureContext CreateForObject(IAdmTop admObj)
		{
			if (admObj == null)
			{
				throw new ArgumentNullException("admObj");
			}

			// It's slit unsafe since AD interop assembly doesn't contain default properties definition
			// http://msdn.microsoft.com/en-us/library/Bb402427.aspx
			ChangeCurrentCultureContext cultureInfo = TryCreateForAttribute(admObj, "preferredLanguage")
				?? TryCreateForAttribute(admObj, "msExchUserCulture");

			return cultureInfo;
		}

		private static ChangeCurrentCultureContext TryCreateForAttribute(IAdmTop admTop, string attributeName)
		{
			string name;
			try
			{
				// A missing or unreadable attribute surfaces as a COMException and makes this
				// attribute count as absent.
				name = (string)admTop.Get(attributeName);
			}
			catch (COMException)
			{
				return null;
			}

			CultureInfo cultureInfo;
			try
			{
				// A null or unknown name from the attribute lands here; an unknown culture name
				// gives null instead of failing the caller.
				cultureInfo = CultureInfo.GetCultureInfo(name);
			}
			catch (CultureNotFoundException)
			{
				return null;
			}

			// The same culture is applied to both formatting and UI resources.
			return new ChangeCurrentCultureContext(cultureInfo, cultureInfo);
		}
	}
}
