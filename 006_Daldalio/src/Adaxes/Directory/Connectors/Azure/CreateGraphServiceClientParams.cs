/*
 * Carries an AzureAppDomainCredential and an AzureNationalCloud together as one mutable value.
 * Nothing is validated, so after the parameterless constructor either stays unset until its setter
 * is called.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class CreateGraphServiceClientParams
{
    private AzureAppDomainCredential credential;
    private AzureNationalCloud nationalCloud;

    public CreateGraphServiceClientParams()
    {
    }

    public CreateGraphServiceClientParams(AzureAppDomainCredential credential, AzureNationalCloud nationalCloud)
    {
        this.credential = credential;
        this.nationalCloud = nationalCloud;
    }

    public AzureAppDomainCredential Credential
    {
        get { return credential; }
        set { credential = value; }
    }

    public AzureNationalCloud NationalCloud
    {
        get { return nationalCloud; }
        set { nationalCloud = value; }
    }
}
