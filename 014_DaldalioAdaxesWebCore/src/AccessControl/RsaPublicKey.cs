namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	using System.Security.Cryptography;

	/// <summary>
	/// Mutable RSA public key made of modulus and exponent bytes, serializable as a request or
	/// response contract.
	/// </summary>
	public class RsaPublicKey
	{
		private byte[] exponent;
		private byte[] modulus;

		public RsaPublicKey()
		{
		}

		/// <summary>
		/// Exports the public parameters only; the private key never enters this object.
		/// </summary>
		public RsaPublicKey(RSA rsa)
		{
			var param = rsa.ExportParameters(false);

			this.exponent = param.Exponent;
			this.modulus = param.Modulus;
		}

		public byte[] Exponent
		{
			get { return this.exponent; }
			set { this.exponent = value; }
		}

		public byte[] Modulus
		{
			get { return this.modulus; }
			set { this.modulus = value; }
		}

		/// <summary>
		/// Valid means the runtime accepts the modulus and exponent as an RSA key; no other
		/// property is checked.
		/// </summary>
		public bool IsValid()
		{
			try
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				{
					var rsaKeyInfo = new RSAParameters
					{
						Modulus = this.modulus,
						Exponent = this.exponent
					};

					rsa.ImportParameters(rsaKeyInfo);
				}

				return true;
			}
			catch (CryptographicException)
			{
				return false;
			}
		}

		public static RsaPublicKey Create(RSA rsa)
		{
			return new RsaPublicKey(rsa);
		}

		/// <summary>
		/// Hash is taken from the key bytes (SHA-256 of modulus then exponent), so it is the same
		/// in every process that holds the same key.
		/// </summary>
		public Dto.RsaPublicKeyDto ToDto()
		{
			byte[] bytes = new byte[(this.modulus?.Length ?? 0) + (this.exponent?.Length ?? 0)];
			this.modulus?.CopyTo(bytes, 0);
			this.exponent?.CopyTo(bytes, this.modulus?.Length ?? 0);
			return new Dto.RsaPublicKeyDto
			{
				Exponent = this.exponent,
				Modulus = this.modulus,
				Hash = System.BitConverter.ToInt32(SHA256.HashData(bytes), 0)
			};
		}

		public static RsaPublicKey FromDto(Dto.RsaPublicKeyDto dto)
		{
			return new RsaPublicKey { Exponent = dto?.Exponent, Modulus = dto?.Modulus };
		}

		/// <summary>
		/// The key as the public CSP blob that the service keeps with the authentication ticket.
		/// </summary>
		public byte[] ToByteArray()
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.ImportParameters(new RSAParameters { Modulus = this.modulus, Exponent = this.exponent });
				return rsa.ExportCspBlob(false);
			}
		}
	}
}
