namespace GarneRel.UI.Pages.Lists
{
    public partial class Devices
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock2;
        protected global::System.Web.UI.WebControls.HiddenField HiddenServerValue;
        protected global::Telerik.Web.UI.RadAjaxManagerProxy RadAjaxManagerDeviceView_Proxy;
        protected global::Telerik.Web.UI.RadPersistenceManager RadPersistenceManagerDeviceView;
        protected global::Telerik.Web.UI.RadSplitter RadSplitterDeviceList;
        protected global::Telerik.Web.UI.RadPane RadPaneDeviceListUpper;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelDevices;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarDevices;
        protected global::Telerik.Web.UI.RadFilter RadFilterView;
        protected global::Telerik.Web.UI.RadGrid RadGridDevices;
        protected global::Telerik.Web.UI.RadContextMenu RadMenu1;
        protected global::Telerik.Web.UI.RadSplitBar RadSplibarDeviceList;
        protected global::Telerik.Web.UI.RadPane RadPaneComputerViewLower;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelLower;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelLower;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripProperties;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPage1;
        protected global::Telerik.Web.UI.RadPageView RadPageView1;
        protected global::System.Web.UI.WebControls.Image ImageComputer;
        protected global::System.Web.UI.WebControls.Label LabelNameDesc;
        protected global::System.Web.UI.WebControls.Label LabelName;
        protected global::System.Web.UI.WebControls.Label LabelOSDesc;
        protected global::System.Web.UI.WebControls.Label LabelOS;
        protected global::System.Web.UI.WebControls.Label LabelMACDesc;
        protected global::System.Web.UI.WebControls.Label LabelMAC;
        protected global::System.Web.UI.WebControls.Label LabelSMBIOSDesc;
        protected global::System.Web.UI.WebControls.Label LabelSMBIOS;
        protected global::System.Web.UI.WebControls.Label LabelDomainDesc;
        protected global::System.Web.UI.WebControls.Label LabelDomain;
        protected global::System.Web.UI.WebControls.Label LabelRegisteredDesc;
        protected global::System.Web.UI.WebControls.Label LabelRegistered;
        protected global::System.Web.UI.WebControls.Label LabelMdtIDDesc;
        protected global::System.Web.UI.WebControls.Label LabelMdtID;
        protected global::System.Web.UI.WebControls.Label LabelResourceIDDesc;
        protected global::System.Web.UI.WebControls.Label LabelResourceID;
        protected global::Telerik.Web.UI.RadPageView RadPageView2;
        protected global::Telerik.Web.UI.RadGrid RadGridMDT;
        protected global::Telerik.Web.UI.RadPageView RadPageView3;
        protected global::Telerik.Web.UI.RadGrid RadGridCM;
        protected global::Telerik.Web.UI.RadPageView RadPageViewOSDReady;
        protected global::Telerik.Web.UI.RadGrid RadGridOSDReady;
        protected global::Telerik.Web.UI.RadPageView RadPageView4;
        protected global::Telerik.Web.UI.RadGrid RadGridMDTRoles;
        protected global::Telerik.Web.UI.RadPageView RadPageView5;
        protected global::Telerik.Web.UI.RadGrid RadGridAssigned;
        protected global::Telerik.Web.UI.RadPageView RadPageView6;
        protected global::Telerik.Web.UI.RadGrid RadGridAddRemove;
    }
}
