/*
 * Turns the group SIDs of a Windows identity into role names for the portal user record.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace GarneRel.UI.PortalAuthentication
{
    public static class ClaimsExtensions
    {
        /// <summary>
        /// An identity that is not a WindowsIdentity yields an empty list, and a null Groups
        /// collection yields null. Each group SID is translated to its account name, falling back
        /// to the SID string when translation fails.
        /// </summary>
        public static List<string> ResolveRoles(this ClaimsIdentity claimsIdentity)
        {
            var windowsIdentity = claimsIdentity as WindowsIdentity;
            if (windowsIdentity == null)
            {
                return new List<string>();
            }

            return windowsIdentity.Groups?.Select(g =>
            {
                try
                {
                    return g.Translate(typeof (NTAccount)).Value;
                }
                catch
                {
                    return g.Value;
                }
            }).ToList();
        }
    }
}
