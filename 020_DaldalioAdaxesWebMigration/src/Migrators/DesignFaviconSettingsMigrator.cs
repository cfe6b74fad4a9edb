/*
 * Copies a custom favicon from SourceWebuiSettings onto an IAdmWebUIDesignFaviconSettings target
 * unless it is recognised as the old default. The defaults set the favicon to an empty array.
 * Recognition checks the byte length first and then compares a SHA-1 digest against a stored
 * Base64 value.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class DesignFaviconSettingsMigrator : MigratorBase
	{
		private IAdmWebUIDesignFaviconSettings target;

		public DesignFaviconSettingsMigrator(IAdmWebUIDesignFaviconSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException(nameof(target));
			}

			this.target = target;
		}

		// ReSharper disable once SuggestBaseTypeForParameter
		protected override void MigrateCore(object source)
		{
			var webUiConfigurationSettings = (SourceWebuiSettings)source;

			if (webUiConfigurationSettings.Favicon != null)
			{
				using (new SectionMark($"{nameof(target.FaviconBytes)}"))
				{
					// Not migrating the favicon if it's the old default one, or a 16x16 fallback for it.
					const int oldDefaultFaviconBytesLength = 1406;
					const string oldDefaultFaviconBytesSerializedHashBase64 = "Vu9PUOV419NPXD+Unpnn8YsANIA=";

					// An icon of exactly this length is skipped without hashing. Any other length
					// goes on to the hash comparison, and only an icon that passes neither test is
					// copied.
					if (oldDefaultFaviconBytesLength != webUiConfigurationSettings.Favicon.Length)
					{
						using (var sha1 = new SHA1CryptoServiceProvider())
						{
							byte[] favIconBytesSerializedHash = sha1.ComputeHash(webUiConfigurationSettings.Favicon);
							byte[] serializedHashWinter16x16FavIconBytes = Convert.FromBase64String(oldDefaultFaviconBytesSerializedHashBase64);
							// SequenceEqual compares the 20-byte SHA-1 digests element by element;
							// a match leaves FaviconBytes at its current value.
							if (!favIconBytesSerializedHash.SequenceEqual(serializedHashWinter16x16FavIconBytes))
							{
								target.FaviconBytes = webUiConfigurationSettings.Favicon;
							}
						}
					}
				}
			}
		}

		protected override void SetDefaultsCore()
		{
			target.FaviconBytes = new byte[0];
		}
	}
}
