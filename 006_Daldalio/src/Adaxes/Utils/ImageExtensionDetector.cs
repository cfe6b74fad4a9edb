namespace Daldalio.Adaxes.Utils;

using System.Text;

internal static class ImageExtensionDetector
{
	public static string GetImageExtension(byte[] imageBytes)
	{
		if (imageBytes is null || imageBytes.Length == 0)
		{
			return string.Empty;
		}

		//PNG file always starts with 89 50 4E 47, in string representation: .PNG
		var pngSignature = new byte[] { 0x89, 0x50, 0x4E, 0x47 };
		//JPEG image first four bytes are one of below signatures
		var jpgSignatures = new byte[][]
		{
			[0xFF, 0xD8, 0xFF, 0xE0],
			[0xFF, 0xD8, 0xFF, 0xE1]
		};
		var gifSignature = Encoding.ASCII.GetBytes("GIF");
		var bmpSignature = Encoding.ASCII.GetBytes("BM");
		//TIFF image first three bytes are one of below signatures
		var tiffSignatures = new byte[][]
		{
			[0x49, 0x49, 0x2A],
			[0x4D, 0x4D, 0x2A]
		};

		//Check for PNG
		if (imageBytes.Take(pngSignature.Length).SequenceEqual(pngSignature))
		{
			return "png";
		}

		//Check for JPEG
		if (jpgSignatures.Any(sig => imageBytes.Take(sig.Length).SequenceEqual(sig)))
		{
			return "jpg";
		}

		//Check for GIF
		if (imageBytes.Take(gifSignature.Length).SequenceEqual(gifSignature))
		{
			return "gif";
		}

		//Check for BMP
		if (imageBytes.Take(bmpSignature.Length).SequenceEqual(bmpSignature))
		{
			return "bmp";
		}

		//Check for TIFF
		if (tiffSignatures.Any(sig => imageBytes.Take(sig.Length).SequenceEqual(sig)))
		{
			return "tiff";
		}

		// Unknown data falls back to bmp; unlike the other results, this one has a leading dot.
		return ".bmp";
	}
}
