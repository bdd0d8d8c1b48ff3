/*
 * Holds the user name and role names that Global serializes to JSON for the cookie.
 */
using System.Collections.Generic;

namespace GarneRel.UI.PortalAuthentication
{
    public class PortalAuthUser
    {
        public string UserName { get; set; }
        public List<string> Roles { get; set; }
    }
}
