// PROBE SHIM (branch all006 only, never on main): empty stand-ins for types still to be written, so that the compiler gets past the declaration layer and reports the method-body errors of all 006. Delete a line when the real type is written.
public class DirectoryGroupDto {}
public interface IAdmRolePermissionEntry {}
public interface IWindowsAuthenticator {}
