// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph enumeration UserType, with its JSON values.
using System.Runtime.Serialization;

namespace Microsoft.Graph.Beta.Models
{
    public enum UserType
    {
        [EnumMember(Value = "member")]
        Member,
        [EnumMember(Value = "guest")]
        Guest,
    }
}
