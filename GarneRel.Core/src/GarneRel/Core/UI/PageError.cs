using System;

namespace GarneRel.Core.UI
{
    /// <summary>
    /// Enum PageError
    /// </summary>
    public enum PageError
    {
        /// <summary>
        /// AccessDenied is zero and so is the default PageError.
        /// </summary>
        AccessDenied,
        DBConnFailed,
    }
}
