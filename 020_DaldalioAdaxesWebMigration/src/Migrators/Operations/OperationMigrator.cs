/*
 * Base migrator for one web UI operation, identified by name, that the derived operation migrators
 * extend. MigrateCore looks the operation up in the legacy web interface section and stores what
 * it finds in operationInfo. From that it sets the operation's Enabled state, a display mode for
 * each directory object type and a display mode for each grid view component. Derived classes call
 * base.MigrateCore before reading operationInfo, because the lookups happen there. SetDefaultsCore
 * sets the baseline values, including the persisted flag where the target supports it.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
	class OperationMigrator : MigratorBase
	{
		/// <summary>
		/// Refers to the same object that derived classes keep in their own typed target fields,
		/// since they pass their target to this constructor.
		/// </summary>
		private readonly IAdmWebUIOperation target;
		/// <summary>
		/// Filled by CollectOperationInfo during MigrateCore and read by derived migrators
		/// afterwards; before that only OperationName is set.
		/// </summary>
		protected readonly OperationInfo operationInfo = new OperationInfo();

		public OperationMigrator(IAdmWebUIOperation target, string operationName)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			this.target = target;
			this.operationInfo.OperationName = operationName;
		}

		protected override void MigrateCore(object source)
		{
			var wiSettings = (WebInterfaceSection)source;
			CollectOperationInfo(wiSettings);

			using (new SectionMark("Enabled"))
			{
				bool enabled = false;

				// With both elements present, the operation is disabled only if the general
				// element is explicitly disabled and the grid element is hidden. With only the
				// general element, a null Enabled counts as enabled. With only the grid element,
				// its Visible decides. With neither, it stays false.
				if(operationInfo.GeneralObjectViewElement != null && operationInfo.GridViewElement != null)
				{
                    if(operationInfo.GeneralObjectViewElement.Enabled != null && operationInfo.GeneralObjectViewElement.Enabled == false && !operationInfo.GridViewElement.Visible)
					{
					    enabled = false;
					}
					else
					{
					    enabled = true;
					}
				}
				else if(operationInfo.GeneralObjectViewElement != null)
				{
					if (operationInfo.GeneralObjectViewElement.Enabled != null && operationInfo.GeneralObjectViewElement.Enabled == false)
					{
						enabled = false;
					}
					else
					{
						enabled = true;
					}
				}
				else if (operationInfo.GridViewElement != null)
				{
					enabled = operationInfo.GridViewElement.Visible;
				}
				
				target.Enabled = enabled;
			}

			if (operationInfo.GeneralObjectViewElement != null)
			{
				using (new SectionMark("ObjectTypeVisibilityCustomizations"))
				{
					var objectTypeVisibilityCustomizations =
						new List<IAdmWebUIOperationVisibilityObjectTypeCustomization>();

					bool isAdditional = false;
					bool final = true;

					
					// An additional-operation element switches the per-type lookup below to each
					// object type's additional operations, while a standard element keeps final
					// true and searches the standard operations.
					var additionalObjectViewElement = operationInfo.GeneralObjectViewElement as DirectoryObjectAdditionalOperationElement;
					if (additionalObjectViewElement != null)
					{
						final = false;
						isAdditional = additionalObjectViewElement.DisplayInOther == true;
					}

					
					
					// Only object types that define this operation get an entry; an explicit
					// Enabled of false hides the operation for that type, while true or null
					// leaves it visible.
					foreach (DirectoryObjectTypeElement objectTypeElement in operationInfo.ObjectTypeOperation)
                    {
                        var foundOperation = false;
						var disabled = false;
					
						if (final)
						{
							DirectoryObjectOperationElement standardObjectTypeOperationElement =
								objectTypeElement.Operations.StandardOperations.GetOperation(operationInfo.OperationName);
							if (standardObjectTypeOperationElement != null)
							{
								foundOperation = true;
								disabled = standardObjectTypeOperationElement.Enabled == false;
							}
						}
						else
						{
							DirectoryObjectAdditionalOperationElement currentObjectViewElement =
								(DirectoryObjectAdditionalOperationElement)objectTypeElement.Operations.AdditionalOperations.GetOperation(
									operationInfo.OperationName);
							if (currentObjectViewElement != null)
							{
								foundOperation = true;
								disabled = currentObjectViewElement.Enabled == false;
							}
						}

						if (foundOperation)
						{

							ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode =
								ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_VISIBLE;
							if (disabled)
							{
								displayMode =
									ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDDEN;
							}

							objectTypeVisibilityCustomizations.Add(
								new AdmWebUIOperationVisibilityObjectTypeCustomization()
								{
									ObjectType = NamesFormatHelper.NormalizeObjectTypeName(objectTypeElement.Name),
									DisplayMode = displayMode
								});
						}
					}
					

					// Entries are sorted by normalized type name, and with no matching types the
					// property is left untouched.
					if (objectTypeVisibilityCustomizations.Count > 0)
					{
                        target.ObjectTypeVisibilityCustomizations = objectTypeVisibilityCustomizations.OrderBy(
                            objectTypeCustomization => objectTypeCustomization.ObjectType).ToArray();
					}
				}
			}

			if (operationInfo.GridViewElement != null)
			{
				using (new SectionMark("GridViewVisibilityCustomizations"))
				{
					var gridViewVisibilityCustomizations =
						new List<IAdmWebUIOperationVisibilityGridViewCustomization>();

					// Every usage value except Unspecified and SelectObjectControl produces
					// exactly one entry.
					foreach (DirectoryGridViewUsage gridViewUsage in Enum.GetValues(typeof(DirectoryGridViewUsage)))
					{
						switch (gridViewUsage)
						{
							case DirectoryGridViewUsage.Unspecified:
							case DirectoryGridViewUsage.SelectObjectControl:
								//--- do nothing
								break;

							default:

								ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent =
									EnumsConverter.ConvertDirectoryGridViewUsage(gridViewUsage);

								// A hidden grid element hides the operation in every component,
								// and overrides are not consulted.
								if (!operationInfo.GridViewElement.Visible)
								{
									gridViewVisibilityCustomizations.Add(
										new AdmWebUIOperationVisibilityGridViewCustomization(
											gridViewComponent,
											ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDDEN));
								}
								else
								{
									DirectoryGridViewOperationBaseElement visibleSettings =
										operationInfo.GridViewElement;

									// A per-usage override replaces the element's own visibility:
									// if the element has Visible true and one usage has an
									// override with Visible false, that component is hidden and
									// all others are visible.
									if (operationInfo.GridViewElement.Overrides != null)
									{
										DirectoryGridViewOperationOverrideElement overrideElement =
											operationInfo.GridViewElement.Overrides.Get(gridViewUsage);
										if (overrideElement != null)
										{
											visibleSettings = overrideElement;
										}
									}

									ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM visibility;

									if (visibleSettings.Visible)
									{
										visibility =
											ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_VISIBLE;
									}
									else
									{
										visibility =
											ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDDEN;
									}

									gridViewVisibilityCustomizations.Add(
										new AdmWebUIOperationVisibilityGridViewCustomization(
											gridViewComponent,
											visibility));
								}
								break;
						}
					}

					if (gridViewVisibilityCustomizations.Count > 0)
					{
						target.GridViewVisibilityCustomizations = gridViewVisibilityCustomizations.ToArray();
					}
				}
			}

			// Runs after all base sections; derived MigrateCore overrides open their own sections
			// only after this method returns.
			SectionMark.Reset();
		}

		protected override void SetDefaultsCore()
		{
			// MigrateCore overwrites Enabled and, when it finds matches, the two customization
			// arrays; GroupIndex and OrderPriority are never set there.
			target.Enabled = true;

			//--- странно, но дефолтное значение у этих параметров - -1, хотя по сути обклада -1 быть не может
			target.GroupIndex = -1;
			target.OrderPriority = -1;

			target.GridViewVisibilityCustomizations = null;
			target.ObjectTypeVisibilityCustomizations = null;

			//by default persist WebUI operation
			IAdmWebUIOperation2 webI2Operation = target as IAdmWebUIOperation2;
			if(webI2Operation != null)
			{
				// Any exception from the probe clears webI2Operation, so IsPersisted is set only
				// on targets that implement the interface and answer the ping.
				try
				{
					webI2Operation.PingIAdmWebUIOperation2();
				}
				catch(Exception)
				{
					//--- COM error, means Web Interface 6.7 or earlier and parameter is not supported
					webI2Operation = null;
				}
			}
			
			if (webI2Operation != null)
			{
				webI2Operation.IsPersisted = true;
			}
		}

		/// <summary>
		/// The grid and general lookups may return null, which MigrateCore and the derived
		/// migrators check before use.
		/// </summary>
		private void CollectOperationInfo(WebInterfaceSection source)
		{
			using (new SectionMark("CollectGridViewOperations"))
			{
				DirectoryGridViewOperationElement operationElemnt =
					source.DirectoryGridView.Operations.GetElement(operationInfo.OperationName);

				operationInfo.GridViewElement = operationElemnt;
			}

			using (new SectionMark("CollectObjectTypeOperations"))
			{
				DirectoryObjectTypeElementCollection objectTypeOperation =
					source.ManageActiveDirectorySettings.ObjectTypes;

				operationInfo.ObjectTypeOperation = objectTypeOperation;
			}

			using (new SectionMark("CollectGeneralOperationInfo"))
			{
				DirectoryObjectOperationElement standardOperationElemnt =
					source.ManageActiveDirectorySettings.Operations.StandardOperations.GetOperation(
						operationInfo.OperationName);

				// A standard operation with the name wins and returns early, so the additional
				// operations are searched only when none exists; if neither has it,
				// GeneralObjectViewElement ends up null.
				if (standardOperationElemnt != null)
				{
					operationInfo.GeneralObjectViewElement = standardOperationElemnt;
					return;
				}

				DirectoryObjectAdditionalOperationElement additionalOperationElement =
					(DirectoryObjectAdditionalOperationElement)source.ManageActiveDirectorySettings.
					Operations.
					AdditionalOperations.
					GetOperation(operationInfo.OperationName);

				operationInfo.GeneralObjectViewElement = additionalOperationElement;
			}
		}

		/// <summary>
		/// Plain holder shared by the base and derived migrators; it is protected so subclasses can
		/// read the lookups.
		/// </summary>
		protected class OperationInfo
		{
			public string OperationName;
			public DirectoryGridViewOperationElement GridViewElement;
			public DirectoryObjectTypeElementCollection ObjectTypeOperation;
			public DirectoryObjectOperationElement GeneralObjectViewElement;
		}
	}
}
