// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): the enumerations the portal passes.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1
    }

    /// <summary>The format of the value given to FindByIdentity.</summary>
    public enum IdentityType
    {
        SamAccountName = 0,
        Name = 1,
        UserPrincipalName = 2,
        DistinguishedName = 3,
        Sid = 4,
        Guid = 5
    }

    [Flags]
    public enum ContextOptions
    {
        Negotiate = 1
    }
}
