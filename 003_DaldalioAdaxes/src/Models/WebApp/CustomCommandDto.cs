/*
 * Immutable description of a custom command, filled once through the constructor and exposed
 * through read-only properties. Null objectTypes or parameters are replaced with empty arrays, so
 * ObjectTypes and Parameters never return null.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Parameters;

namespace Daldalio.Adaxes.Models.WebApp;

/// <summary>
/// Represents DTO object for custom actions (custom commands).
/// </summary>
public class CustomCommandDto
{
	public CustomCommandDto(
		Guid id,
        string name,
		string? dn,
        string? description,
        int iconIndex,
        bool disabled,
        string? confirmation,
		string[] objectTypes,
        ParameterInfoDtoBase[]? parameters)
	{
		this.id = id;
		this.name = name;
		this.description = description;
		this.iconIndex = iconIndex;
		this.disabled = disabled;
		this.confirmation = confirmation;
		// This accepts null even though the parameter is declared non-null.
		this.objectTypes = objectTypes ?? Array.Empty<string>();
		this.parameters = parameters ?? Array.Empty<ParameterInfoDtoBase>();
		this.dn = dn;
	}

	public Guid Id => this.id;

	public string Name => this.name;

	public string? DN => this.dn;

	public string? Description => this.description;
	
	public int IconIndex => this.iconIndex;

	public bool Disabled => this.disabled;

	public string? Confirmation => this.confirmation;

	public string[] ObjectTypes => this.objectTypes;

	public ParameterInfoDtoBase[] Parameters => this.parameters;
	
	private readonly Guid id;
	private readonly string name;
	private readonly string? dn;
	private readonly string? description;
	private readonly int iconIndex;
	private readonly bool disabled;
	private readonly string? confirmation;
	private readonly string[] objectTypes;
	private readonly ParameterInfoDtoBase[] parameters;
}
