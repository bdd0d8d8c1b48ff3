namespace GarneRel.UI
{
    /// <summary>
    /// Values of SoftwareItem.ApprovalMethod: how an order of the software is approved.
    /// </summary>
    public enum ApprovalMethod
    {
        NoApprover = 0,
        ApproverRequired = 1,
        ApproverRequiredButReorderWithNoApprove = 2
    }
}
