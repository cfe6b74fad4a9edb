namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The service's object factory (ObjectFactory.rem): it opens objects and creates logon sessions.
    /// </summary>
    public interface IAdmObjectFactoryComposite : IAdmObjectFactory2, IAdmLogonSessionFactory
    {
    }
}
