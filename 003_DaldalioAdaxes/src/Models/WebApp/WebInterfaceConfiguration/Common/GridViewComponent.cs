namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Based on WI_GRIDVIEWCOMPONENT_ENUM
	/// </summary>
	public enum GridViewComponent
	{
		Unspecified = 0,
		DirectoryBrowsing = 1,
		BusinessUnits = 2,
		Search = 3,
		Reports = 4,
		Basket = 6,
		MyTeam = 7,
		MyDepartment = 8,
		MyManagedObjects = 9,
		MembersSection = 10,
		MemberOfSection = 11,

		ObjectSelection = 256,
		UserSelection = 257,
		GroupSelection = 258,
		ComputerSelection = 259,
		LocationSelection = 260,
		GroupMemberSelection = 261,
		LinkedMailboxSelection = 262,
		RoomMailboxSelection = 263,
		EquipmentMailboxSelection = 264,
		DomainObjects = 265,
		Users = 266,
		UsersLookupPage = 267,
		ContactsLookup = 268,
		ProfilesManagersLookup = 269,
		Properties = 270,
		SecurityGridView = 271,
		BrowseQuery = 272,
		BrowseQueryToAdmChange = 273,
		SearchDefinedCondition = 274,
		BrowseAuditReports = 275,
		GroupMembershipRequestNotApproved = 276,
		HomePageMyTeamContentItem = 277,
		HomePageRecentChangesChart = 278,
		HomePageSelectedContainerChart = 279,
		ResultTable = 280,
		ContainerCrossReferenceResultTableContainersView = 281,
		ContainerCrossReferenceResultTableUsersView = 282,
		ContainerCrossReferenceResultTableCustomMetaView = 283,
		WSTMemberships = 284,
	}
}
