using System;
using System.Web;

namespace GarneRel.UI.Controls
{
    public partial class ContentHeaderTemplate : System.Web.UI.UserControl
    {
		/// <summary>
		/// Used when ImageFolder is never set.
		/// </summary>
		string _imageFolder = "48x48";


		public string Headline { set { LabelHeaderTitle.Text = value; } }


		public string CssClass { set { contentHeader.Attributes.Add("class", value); } }


        public string Description { set { LabelHeaderDescription.Text = value; } }


        public string Image { set { ImageHeaderImage.ImageUrl = value; } }


        public string ImageFolder { set { _imageFolder = value; } }
		public bool ShowImage { set { ImageHeaderImage.Visible = value; } }


		/// <summary>
		/// LoadData runs at Init and overwrites the title, description and image from the sitemap
		/// whenever a node is found. Values set before that point only survive where the sitemap
		/// supplies nothing.
		/// </summary>
		protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                LoadData();
            }
            catch (Exception ex) {}
        }


        private void LoadData()
        {
            // Every exception is swallowed, so the header keeps whatever was assigned before the
            // failure.
            try
            {
                //  Sitemap loader prioritize the CurrentNode
                //  Lets give that a chance
                SiteMapNode node = SiteMap.CurrentNode;
                if (node != null)
                {
                    //  Imageurl is saved in the giving folder
                    string imageUrl = node["imageurl"];
                    if (!string.IsNullOrEmpty(imageUrl))
                    {
                        //  Change the correct image size
                       imageUrl = imageUrl.Replace("16x16", _imageFolder);
                        // The two replacements together make whichever of 16x16 or 48x48 appears
                        // in the URL become _imageFolder. For example, with ImageFolder "32x32",
                        // "/img/16x16/home.png" becomes "/img/32x32/home.png". If the folder is
                        // "16x16", the first call changes nothing and the second turns 48x48 into
                        // 16x16.
                        imageUrl = imageUrl.Replace("48x48", _imageFolder);

                        ImageHeaderImage.ImageUrl = imageUrl;
                    }


                    //  First we check for a title
                    if (string.IsNullOrEmpty(Page.Title))
                    {
                        //  Title is from sitemap and always used as the header text and the Page.Title
                        Page.Title = string.Format("{0}", node.Title);
                        LabelHeaderTitle.Text = node.Title;
                    }
                    else
                    {
                        //  If we have a Page.Title we need to use that as the header
                        LabelHeaderTitle.Text = Page.Title;
                        Page.Title = string.Format("{0}", Page.Title);
                    }

					//  Description is always taken from the sitemap
					LabelHeaderDescription.Text = node.Description;
                }
                else
                {
                    //  In some instances the local sitemap is empty
                    SiteMapNode provider = SiteMap.Provider.RootNode;
                    // With no root node, nothing here changes the header.
                    if (provider != null)
                    {
                        //  Find the current node based on the url
                        string scriptName = Request.ServerVariables["SCRIPT_NAME"].ToString();

                        //  Loop through all nodes
                        foreach (SiteMapNode n in provider.GetAllNodes())
                        {
                            //  Check if there is a match in URL
                            if (scriptName.ToLower() == n.Url.ToLower())
                            {
                                node = n;
                                break;
                            }
                        }


                        //  If we didn't find anything, then fall back to the page title
                        if (node == null)
                        {
                            if (!string.IsNullOrEmpty(Page.Title))
                            {
                                LabelHeaderTitle.Text = Page.Title;
                                Page.Title = string.Format("{0}", Page.Title);
                            }

                            //  Hide header image
                            ImageHeaderImage.Visible = false;
                        }
                        else
                        {
                            //  Imageurl is saved in the giving folder
                            string imageUrl = node["imageurl"];
                            if (!string.IsNullOrEmpty(imageUrl))
                            {
                                //  Change the correct image size
                                imageUrl = imageUrl.Replace("16x16", _imageFolder);
                                // Same size rewrite as for SiteMap.CurrentNode, so both lookup
                                // paths give the same image URL.
                                imageUrl = imageUrl.Replace("48x48", _imageFolder);

                                ImageHeaderImage.ImageUrl = imageUrl;
                            }

                            //  First we check for a title
                            if (string.IsNullOrEmpty(Page.Title))
                            {
                                Page.Title = string.Format("{0}", node.Title);
                                LabelHeaderTitle.Text = node.Title;
                            }
                            else
                            {
                                LabelHeaderTitle.Text = Page.Title;
                                Page.Title = string.Format("{0}", Page.Title);
                            }

                            //  Description is always taken from the sitemap
                            LabelHeaderDescription.Text = node.Description;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
