/*
 * Builds the built-in self-service Web Interface configuration by overriding hooks of the base
 * creator class. The overrides supply two fixed GUIDs, a description key and a disabled support
 * link. CreateActions returns three actions, each aimed at the current user: join a group, leave a
 * group, and view the user's group membership. The membership view is defined twice, once as the
 * Azure view and once as the Default view, and both have the same three sections.
 * CreateHomePageHeader takes the base class's header and switches on user info. One
 * CheckboxDisplayOptionsDto instance is shared by all six membership sections, so changing it
 * changes every one of them.
 */
using System;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Management;

namespace Daldalio.Adaxes.Backend {
	/// <summary>
	/// Creates special built-in Web Interface configuration
	/// that is used for My Account pages
	/// </summary>

	internal partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator {
		/// <summary>
		/// Gets name of the configuration
		/// </summary>
		protected override string Name => "SelfService";

		#region WebInterfaceConfigurationCreatorBase overrides

		/// <summary>
		/// Both GUIDs come from WebInterfaceConstants rather than being created here, so this
		/// configuration and its built-in object keep the same ids wherever those constants are
		/// used.
		/// </summary>
		protected override Guid BuiltinConfigId => WebInterfaceConstants.SelfServiceConfigurationId;

		/// <summary>
		/// This id is a separate constant from BuiltinConfigId above, and the two properties are
		/// not interchangeable.
		/// </summary>
		protected override Guid BuiltInObjectId => WebInterfaceConstants.SelfServiceBuiltInConfigurationId;

		/// <summary>
		/// The description is a dotted key in the same form as the DisplayName and Title strings in
		/// CreateActions, not finished display text.
		/// </summary>
		protected override string Description => "Configuration.DescriptionBuiltinSelfService";

		/// <summary>
		/// The support link is turned off for this configuration in every case, because the method
		/// takes no input and returns a constant.
		/// </summary>
		protected override bool IsSupportLinkEnabled() {
			// Returning true here would turn the support link on for this built-in configuration.
			return false;
		}

		//construct a configuration object
		protected override ActionsSettingsDto CreateActions() {
			// create checkbox options
			var indirectMembershipOptions = new CheckboxDisplayOptionsDto {
				DefaultValue = false,
				Visible = true,
				PreviewAndSelect = true
			};
			// The counts in new ActionDtoBase[3] and in the Sections and Items arrays must match
			// the number of initializers exactly, or the code will not compile. Adding an action
			// means changing the count as well. Groups is an empty array rather than null, and
			// both My Approvals and My Requests are switched on.
			return new ActionsSettingsDto {
				Actions = new ActionDtoBase[3] {
					new AddGroupMemberActionDto {
						// Each action has its own fixed Id literal, and the three values differ.
						// Join and leave restrict group selection to a single pick, filtered by
						// CreateGroupTypeEqualCriteria("distribution"). The view action instead
						// uses icon 138 and object type "user" and replaces the default view with
						// a custom one.
						Id = "868B28A5-47BA-475A-928B-D24CA16A0634",
						DisplayName = "Configuration.JoinGroupActionTitle",
						Enabled = true,
						IconIndex = -1,
						ObjectSelection = new TargetObjectSelectionDto {
							Type = TargetObjectSelectionType.CurrentUser,
							CriteriaSettings = new CriteriaSettingsDto(),
							ColumnsSettings = new ColumnsCustomizationDto()
						},
						GroupSelection = new TargetGroupSelectionDto {
							MultipleSelectionEnabled = false,
							Criteria = new CriteriaItemSettingsDto {
								Enabled = true,
								Item = new CompoundCriteriaItemDto {
									Items = new CriteriaItemDtoBase[] {
										CreateGroupTypeEqualCriteria("distribution")
									}
								}
							},
							ColumnsSettings = new ColumnsCustomizationDto()
						}
					},
					new RemoveGroupMemberActionDto {
						Id = "23BEA960-D00A-4D91-BAF2-D576B60AF1D8",
						DisplayName = "Configuration.LeaveGroupActionTitle",
						Enabled = true,
						IconIndex = -1,
						ObjectSelection = new TargetObjectSelectionDto {
							Type = TargetObjectSelectionType.CurrentUser,
							CriteriaSettings = new CriteriaSettingsDto(),
							ColumnsSettings = new ColumnsCustomizationDto()
						},
						GroupSelection = new TargetGroupSelectionDto {
							MultipleSelectionEnabled = false,
							Criteria = new CriteriaItemSettingsDto {
								Enabled = true,
								Item = new CompoundCriteriaItemDto {
									Items = new CriteriaItemDtoBase[] {
										CreateGroupTypeEqualCriteria("distribution")
									}
								}
							},
							ColumnsSettings = new ColumnsCustomizationDto()
						}
					},
					new ViewObjectActionDto {
						Id = "0AD418FB-081A-4666-A120-C21930CABCDE",
						DisplayName = "Configuration.ViewMembershipActionTitle",
						Enabled = true,
						IconIndex = 138,
						ObjectType = "user",
						ObjectSelection = new TargetObjectSelectionDto {
							Type = TargetObjectSelectionType.CurrentUser,
							CriteriaSettings = new CriteriaSettingsDto(),
							ColumnsSettings = new ColumnsCustomizationDto()
						},
						ViewCustomization = new ViewCustomizationDto {
							OverrideDefaults = true,
							CustomizedView = new DirectoryObjectViewDto {
								Azure = new DirectoryObjectViewSettingsDto {
									NavigationLinksEnabled = false,
									Sections = new DirectoryObjectViewSectionDtoBase[3] {
										new MemberOfSectionDto {
											// The Azure view has three sections. The first uses a
											// single "mail-enabled" equal criterion and leaves
											// LogicalOperator at its default, since a single item
											// needs no operator. The second combines
											// "distribution" with not "mail-enabled" using And,
											// and the third combines "security" with not
											// "mail-enabled" using And. As a result, a
											// mail-enabled distribution group shows only under the
											// first title. Only the security section sets
											// AddGroupEnabled and RemoveGroupEnabled to false, so
											// those groups can be seen but not joined or left
											// there.
											Title = "Configuration.MailGroupsSectionTitle",
											HiddenByDefault = false,
											ManageMemberOfSettings = new ManageMemberOfSettingsDto {
												Criteria = new CriteriaItemSettingsDto {
													Enabled = true,
													Item = new CompoundCriteriaItemDto {
														Items = new SimpleCriteriaItemDto[1] {
															CreateGroupTypeEqualCriteria("mail-enabled")
														}
													}
												},
												AddGroupEnabled = true,
												RemoveGroupEnabled = true,
												IndirectMembershipOptions = indirectMembershipOptions,
												ColumnsSettings = new ColumnsCustomizationDto(),
												AddGroupColumnsSettings = new ColumnsCustomizationDto(),
												MultipleSelectionEnabled = true
											}
										},
										new MemberOfSectionDto {
											Title = "Configuration.DistributionListsSectionTitle",
											HiddenByDefault = false,
											ManageMemberOfSettings = new ManageMemberOfSettingsDto {
												Criteria = new CriteriaItemSettingsDto {
													Enabled = true,
													Item = new CompoundCriteriaItemDto {
														LogicalOperator = LogicalOperator.And,
														Items = new SimpleCriteriaItemDto[2] {
															CreateGroupTypeEqualCriteria("distribution"),
															CreateGroupTypeNotEqualCriteria("mail-enabled")
														}
													}
												},
												AddGroupEnabled = true,
												RemoveGroupEnabled = true,
												IndirectMembershipOptions = indirectMembershipOptions,
												ColumnsSettings = new ColumnsCustomizationDto(),
												AddGroupColumnsSettings = new ColumnsCustomizationDto(),
												MultipleSelectionEnabled = true
											}
										},
										new MemberOfSectionDto {
											Title = "Configuration.SecurityGroupsSectionTitle",
											HiddenByDefault = false,
											ManageMemberOfSettings = new ManageMemberOfSettingsDto {
												Criteria = new CriteriaItemSettingsDto {
													Enabled = true,
													Item = new CompoundCriteriaItemDto {
														LogicalOperator = LogicalOperator.And,
														Items = new SimpleCriteriaItemDto[2] {
															CreateGroupTypeEqualCriteria("security"),
															CreateGroupTypeNotEqualCriteria("mail-enabled")
														}
													}
												},
												AddGroupEnabled = false,
												RemoveGroupEnabled = false,
												IndirectMembershipOptions = indirectMembershipOptions,
												ColumnsSettings = new ColumnsCustomizationDto(),
												AddGroupColumnsSettings = new ColumnsCustomizationDto(),
												MultipleSelectionEnabled = true
											}
										}
									}
								},
								Default = new DirectoryObjectViewSettingsDto {
									NavigationLinksEnabled = false,
									Sections = new DirectoryObjectViewSectionDtoBase[3] {
										new MemberOfSectionDto {
											// The Default view repeats the Azure sections field
											// for field, with the same titles, criteria, add and
											// remove flags and shared indirect-membership options.
											// Any change to one view's sections has to be copied
											// to the other, or the two directory types will behave
											// differently.
											Title = "Configuration.MailGroupsSectionTitle",
											HiddenByDefault = false,
											ManageMemberOfSettings = new ManageMemberOfSettingsDto {
												Criteria = new CriteriaItemSettingsDto {
													Enabled = true,
													Item = new CompoundCriteriaItemDto {
														Items = new SimpleCriteriaItemDto[1] {
															CreateGroupTypeEqualCriteria("mail-enabled")
														}
													}
												},
												AddGroupEnabled = true,
												RemoveGroupEnabled = true,
												IndirectMembershipOptions = indirectMembershipOptions,
												ColumnsSettings = new ColumnsCustomizationDto(),
												AddGroupColumnsSettings = new ColumnsCustomizationDto(),
												MultipleSelectionEnabled = true
											}
										},
										new MemberOfSectionDto {
											Title = "Configuration.DistributionListsSectionTitle",
											HiddenByDefault = false,
											ManageMemberOfSettings = new ManageMemberOfSettingsDto {
												Criteria = new CriteriaItemSettingsDto {
													Enabled = true,
													Item = new CompoundCriteriaItemDto {
														LogicalOperator = LogicalOperator.And,
														Items = new SimpleCriteriaItemDto[2] {
															CreateGroupTypeEqualCriteria("distribution"),
															CreateGroupTypeNotEqualCriteria("mail-enabled")
														}
													}
												},
												AddGroupEnabled = true,
												RemoveGroupEnabled = true,
												IndirectMembershipOptions = indirectMembershipOptions,
												ColumnsSettings = new ColumnsCustomizationDto(),
												AddGroupColumnsSettings = new ColumnsCustomizationDto(),
												MultipleSelectionEnabled = true
											}
										},
										new MemberOfSectionDto {
											Title = "Configuration.SecurityGroupsSectionTitle",
											HiddenByDefault = false,
											ManageMemberOfSettings = new ManageMemberOfSettingsDto {
												Criteria = new CriteriaItemSettingsDto {
													Enabled = true,
													Item = new CompoundCriteriaItemDto {
														LogicalOperator = LogicalOperator.And,
														Items = new SimpleCriteriaItemDto[2] {
															CreateGroupTypeEqualCriteria("security"),
															CreateGroupTypeNotEqualCriteria("mail-enabled")
														}
													}
												},
												AddGroupEnabled = false,
												RemoveGroupEnabled = false,
												IndirectMembershipOptions = indirectMembershipOptions,
												ColumnsSettings = new ColumnsCustomizationDto(),
												AddGroupColumnsSettings = new ColumnsCustomizationDto(),
												MultipleSelectionEnabled = true
											}
										}
									}
								}
							}
						}
					}
				},
				Groups = Array.Empty<ActionGroupDto>(),
				ApprovalsSettings = new MyApprovalsRequestsSettingsDto {
					MyApprovalsEnabled = true,
					MyRequestsEnabled = true
				}
			};
		}

		/// <summary>
		/// This override keeps everything the base class puts into the header and changes only the
		/// user-info flag.
		/// </summary>
		protected override HomePageHeaderSettingsDto CreateHomePageHeader() {
			// The base method is called first so that the object it builds is the one being
			// changed. Building a new HomePageHeaderSettingsDto here instead would lose the base
			// defaults.
			var homePageHeaderSettings = base.CreateHomePageHeader();
			// DisplayUserInfo is set after the base call, so this value wins over whatever the
			// base class chose for it.
			homePageHeaderSettings.DisplayUserInfo = true;

			// The same object that the base method returned is sent back, now changed, rather than
			// a copy.
			return homePageHeaderSettings;
		}
		#endregion
	}
}
