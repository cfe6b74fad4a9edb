/*
 * Tells the AbstractClassConverter base which concrete CreateAuthSessionRequest subclass to build,
 * based on the value of its RequestType discriminator in the JSON.
 */
using System;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
    /// <summary>
    /// CreateAuthSessionRequest JsonConverter.
    /// </summary>
    public class CreateAuthSessionRequestJsonConverter : AbstractClassConverter<CreateAuthSessionRequest, CreateAuthSessionRequestType>
    {
        /// <inheritdoc />
        protected override string PropertyName
        {
            // Using nameof keeps the discriminator name in step with the property if the property
            // is renamed.
            get => nameof(CreateAuthSessionRequest.RequestType);
        }
        
        /// <inheritdoc />
        protected override Type TryDetermineType(CreateAuthSessionRequestType typeId)
        {
            switch (typeId)
            {
                case CreateAuthSessionRequestType.PreCheck:
                    return typeof(CreateAuthSessionPreCheckRequest);
                case CreateAuthSessionRequestType.PrototypeTicket:
                    return typeof(CreateAuthSessionPrototypeRequest);
                case CreateAuthSessionRequestType.Username:
                    return typeof(CreateAuthSessionUsernameRequest);
                default:
                    // An unmapped enum value throws instead of returning null, so deserializing an
                    // unknown request type fails.
                    throw new ArgumentOutOfRangeException(nameof(typeId), typeId, null);
            }
        }
    }
}
