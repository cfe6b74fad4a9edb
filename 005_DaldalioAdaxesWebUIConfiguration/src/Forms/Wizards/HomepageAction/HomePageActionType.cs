/*
 * Lists the home page action kinds, each with an explicit number from 0 to 21, so inserting or
 * reordering members does not shift existing values.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    enum HomePageActionType
    {
        /// <summary>
        /// None is 0, the value an unset HomePageActionType field holds.
        /// </summary>
        None = 0,

        CreateNew = 1,
        Modify = 2,

        ResetPassword = 3,
        ChangePassowrd = 4,
        EnableAccount = 5,
        DisableAccount = 6,
        UnlockAccount = 7,

        Move = 8,

        AddToGroup = 9,
        RemoveFromGroup = 10,
        ManageGroupMembership = 11,

        Delete = 12,

        CreateMailbox = 13,
        MoveMailbox = 14,
        ModifyExchangeProperties = 15,

        SendSms = 16,

        CustomCommand = 17,
        LinkToURL = 18,

        Copy = 19,

        ViewObjects = 20,

        EditO365Properties = 21
    }
}
