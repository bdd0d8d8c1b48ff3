/*
 * An empty class for the OS deployment page, with no members.
 */
namespace GarneRel.UI.Pages.OSD.OS_Deployment
{
	public class Default
	{
	}
}
