/*
 * Credential data for an application: ApplicationId and TenantId are marked required for
 * validation, Secret is optional, and Id is omitted from JSON when null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Common;

public class EntraAppCredentialDto
{
    [Required]
    public string ApplicationId { get; set; }

    [Required]
    public string TenantId { get; set; }

    public string Secret { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Guid? Id { get; set; }
}
