/*
 * Has two implicitly numbered members, ComputerObject (0, also the default) and
 * DomainSystemContainer (1), and is internal by default.
 */
namespace Daldalio.Adaxes.ServiceLocation {

    enum ServiceConnectionPointLocation {
        ComputerObject,
        DomainSystemContainer
    }//enum
}//ns
