namespace GarneRel.Core
{
    /// <summary>
    /// Resources a deployment scope targets. The values are the ConfigMgr ResourceType numbers kept
    /// in DistributionScope.ResourceType (4 users, 5 systems).
    /// </summary>
    public enum PortalResourceType
    {
        TargetUsers = 4,
        TargetComputers = 5
    }

    /// <summary>
    /// ConfigMgr package types (PackageType of v_Package) as returned by ConfigMgr.Query.GetPackageType.
    /// </summary>
    public enum SMSPackageType
    {
        SMS_PackageType_Application = 8
    }
}
