/*
 * Page class that inherits the core base page and has an empty load handler.
 */
using System;
using CM = GarneRel.Core;

namespace GarneRel.UI.Pages.TaskSequence
{
    public class Default : CM.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
