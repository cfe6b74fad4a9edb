using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	public abstract partial class CreateAuthSessionRequest
	{
		/// <summary>
		/// The polymorphic contract of <see cref="CreateAuthSessionRequest"/>: each derived request
		/// with its <see cref="CreateAuthSessionRequestType"/> value as the type discriminator (read
		/// by LegacyPolymorphicJsonConverter).
		/// </summary>
		[JsonPolymorphic]
		[JsonDerivedType(typeof(CreateAuthSessionPreCheckRequest), (int)CreateAuthSessionRequestType.PreCheck)]
		[JsonDerivedType(typeof(CreateAuthSessionPrototypeRequest), (int)CreateAuthSessionRequestType.PrototypeTicket)]
		[JsonDerivedType(typeof(CreateAuthSessionUsernameRequest), (int)CreateAuthSessionRequestType.Username)]
		public interface IStronglyTypedCreateAuthSession
		{
			/// <summary>
			/// Gets the type that tells the derived requests apart.
			/// </summary>
			CreateAuthSessionRequestType RequestType { get; }
		}
	}
}
