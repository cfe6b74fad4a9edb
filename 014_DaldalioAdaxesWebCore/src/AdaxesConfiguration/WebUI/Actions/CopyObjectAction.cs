/*
 * Configures a copy-object Web UI action built on TargetObjectContainerFormAction, which receives
 * the target object, target container and form settings. This class keeps the object type, the
 * display-new-object flag and the copy settings, and reports a fixed action type.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions
{
using Interop.Adsi.Management.WebUI.Actions;

using Parts;


	public class CopyObjectAction : TargetObjectContainerFormAction
{
	readonly string objectType;
	readonly bool isDisplayNewObject;
	Base.CopyObjectSettings copyObjectSettings;

	public CopyObjectAction(
		string id,
		string displayName,
		bool enabled,
		string description,
		string confirmation,
		bool isCustomConfirmationEnabled,
		int iconIndex,
		TargetObjectSelection targetObjectSelection,
		Base.TargetContainerSelection targetContainerSelection,
		FormCustomization formCustomization,
		string objectType,
		bool isDisplayNewObject,
		AccessControlSettings accessControl,
		Base.CopyObjectSettings copyObjectSettings)
		: base(
			   id, displayName, enabled, description, confirmation, isCustomConfirmationEnabled,
			   iconIndex, targetObjectSelection, targetContainerSelection, formCustomization,
			   accessControl)
	{
		// None of these three values is null-checked, so ObjectType and CopyObjectSettings can
		// return null. copyObjectSettings is not readonly, but nothing in this class assigns it
		// after construction.
		this.objectType = objectType;
		this.isDisplayNewObject = isDisplayNewObject;
		this.copyObjectSettings = copyObjectSettings;
	}

	public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType
	{
		get { return ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT; }
	}

	public string ObjectType
	{
		get { return objectType; }
	}

	public bool IsDisplayNewObject
	{
		get { return isDisplayNewObject; }
	}

	public Base.CopyObjectSettings CopyObjectSettings
	{
		get { return copyObjectSettings; }
	}
}
}
