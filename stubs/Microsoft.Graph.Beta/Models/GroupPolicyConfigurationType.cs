// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph enumeration GroupPolicyConfigurationType, with its JSON values.
using System.Runtime.Serialization;

namespace Microsoft.Graph.Beta.Models
{
    public enum GroupPolicyConfigurationType
    {
        [EnumMember(Value = "policy")]
        Policy,
        [EnumMember(Value = "preference")]
        Preference,
    }
}
