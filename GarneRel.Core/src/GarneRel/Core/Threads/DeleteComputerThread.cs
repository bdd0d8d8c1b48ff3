/*
 * Removes one computer from Configuration Manager site servers, Active Directory, MDT and the
 * portal database, in that order, with each stage switched on or off by a Settings flag.
 * DeleteComputer starts from a name and finds Configuration Manager resource IDs by querying that
 * name. DeletePortalComputer starts from the stored fields of a ComputerItem, so it needs the
 * ComputerItem constructor, which sets portalComputer. Most stages log their own failures inside a
 * try/catch so that later stages still run; an outer catch logs anything else. Set logUser before
 * calling either method, because it is passed to every log entry and to each Computer object
 * created.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarneRel.Core.Threads
{
    /// <summary>
    /// Threaded delete of a portal computer and all related entities
    /// </summary>
    public class DeleteComputerThread
    {
        /// <summary>
        /// Sets the computer name
        /// </summary>
        private string computerName;
        /// <summary>
        /// Sets the mac address
        /// </summary>
        private string macAddress;
        /// <summary>
        /// Sets the resource id
        /// </summary>
        private string cmresourceID;
        /// <summary>
        /// MDT ID
        /// </summary>
        private int mdtComputerID;
        /// <summary>
        /// Storage for the existing DAL computer item
        /// </summary>
        private ComputerItem portalComputer;
        /// <summary>
        /// Logs to the database
        /// </summary>
        private Log log = new Log();
        /// <summary>
        /// Sets if the computer has already been fetced from the database as ComputerItem so we don't have to do that all again
        /// </summary>
        private bool byDALComputer;
        /// <summary>
        /// User name written to the log
        /// </summary>
        public string logUser = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteComputerThread()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ComputerName">Computer name</param>
        /// <param name="MACAddress">MAC address</param>
        /// <param name="MDTComputerID">MDT ID</param>
        public DeleteComputerThread(string ComputerName, string MACAddress, int MDTComputerID)
        {
            // This constructor leaves portalComputer null and cmresourceID unset. The AD and
            // database stages of DeleteComputer therefore look the portal item up by name when
            // they need it.
            computerName = ComputerName;
            macAddress = MACAddress;
            mdtComputerID = MDTComputerID;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="computerEntry">Portal computer item</param>
        public DeleteComputerThread(ComputerItem computerEntry)
        {
            // Keeping the item lets later stages reuse it instead of querying by name. The MDT ID
            // and resource ID come from the item's own fields, and macAddress is not set here.
            portalComputer = computerEntry;
            computerName = computerEntry.Name;
            mdtComputerID = computerEntry.MdtID;
            cmresourceID = computerEntry.ResourceID;
            byDALComputer = true;
        }

        /// <summary>
        /// Deletes the computer
        /// </summary>
        public void DeleteComputer()
        {
            // Opening banner. The matching closing line is written in the finally block, so every
            // run is bracketed in the log even when it fails.
            Logging.AddNew(LogType.Computer, "**** Deleting computer '" + computerName + "' ****", LogLevel.Information, logUser);

            try
            {
                // When this setting is false, the whole Configuration Manager stage is skipped
                // with an information entry, and AD, MDT and database deletion still follow.
                if (Settings.MDT_DeleteFromConfigMgr == true)
                {
                    //handle mutliple entries with same name in Configuration Manager
                    List<int> _resourceIds = ConfigMgr.Query.GetMultipleComputerIDByName(computerName);

                    // Each resource ID returned for the name is handled on its own, so several
                    // Configuration Manager records sharing one name are all processed. An empty
                    // list means this stage deletes nothing and writes no per-ID entries.
                    foreach(int _resid in _resourceIds)
                    {
                        // IDs of zero or below are logged as an error and skipped, and the loop
                        // moves on to the next ID.
                        if (_resid > 0)
                        {
                            Logging.AddNew(LogType.Computer, "Proceeding with resource ID: " + _resid + ".", LogLevel.Debug, logUser);
                            // The site code leads to the site server that owns the resource. If
                            // the code is empty, or no server is found for it, only this ID is
                            // abandoned with an error entry.
                            string _sitecode = ConfigMgr.Query.GetComputerSiteCode(_resid);
                            Logging.AddNew(LogType.Computer, "SiteCode: " + _sitecode + ".", LogLevel.Debug, logUser);
                            if (_sitecode != string.Empty)
                            {
                                string _siteServer = ConfigMgr.Query.GetSiteServer(_sitecode);
                                if (_siteServer != string.Empty)
                                {
                                    // This try wraps one resource ID, so a WMI or delete failure
                                    // on one ID is logged and the remaining IDs are still
                                    // processed.
                                    try
                                    {
                                        Computer _computerSys = new Computer(_siteServer);
                                        _computerSys.logUser = logUser;
                                        string _wmiComputerName = _computerSys.WMIComputerName((uint)_resid, true);

                                        //Case where WMI Display Name field is empty (Virtual computer may fall into this case)
                                        if (string.IsNullOrEmpty(_wmiComputerName))
                                        {
                                            // If the site returns an empty display name, the
                                            // requested name is used instead. The comparison below
                                            // then always passes and the resource is deleted, for
                                            // example an ID whose WMI name is blank while
                                            // computerName is "PC01".
                                            _wmiComputerName = computerName;
                                        }

                                        // The comparison ignores case by lowering both sides, so
                                        // "PC01" matches "pc01". A resource named "PC02" is only
                                        // logged as a warning and left in place.
                                        if (_wmiComputerName.ToLower() == computerName.ToLower()) // check to avoid a vbs trap where the requested resource is not actually found and the value is empty, resulting in the deletion of the first resource in the array .. very bad!!
                                        {
                                            Logging.AddNew(LogType.Computer, "Got resource ID " + _resid + " with the name '" + _wmiComputerName + "' matching the requested computer name '" + computerName + "'. Deleting the resource on the siteserver " + _siteServer + ".", LogLevel.Information, logUser);
                                            // The resource is removed from the owning site server
                                            // first. A second delete of the same numeric ID may
                                            // follow on the server configured as the central site.
                                            _computerSys.DeleteComputer((uint)_resid);

                                            //Handle Central Site deletion
                                            string _centralSiteServer = Settings.ConfigMgr_Server;
                                            // The central server is taken from the
                                            // ConfigMgr_Server setting. If that setting is empty,
                                            // or equals the site server ignoring case, no second
                                            // delete is attempted, because the resource was
                                            // already deleted on that server.
                                            if (_centralSiteServer != string.Empty)
                                            {
                                                if (_centralSiteServer.ToLower() != _siteServer.ToLower())
                                                {
                                                    _computerSys = new Computer(_centralSiteServer);
                                                    _computerSys.logUser = logUser;
                                                    if (_wmiComputerName.ToLower() == computerName.ToLower())
                                                    {
                                                        Logging.AddNew(LogType.Computer, "Deleting '" + _wmiComputerName + "' (ID " + _resid + ") from Central Site (" + _centralSiteServer + ").", LogLevel.Information, logUser);

                                                        // This central delete has its own try, so a failure
                                                        // here is logged as a central-site error. The
                                                        // success entry after this block is still written
                                                        // for this ID.
                                                        try
                                                        {
                                                            Computer _ccmComputerSys = new Computer(_centralSiteServer);
                                                            _ccmComputerSys.DeleteComputer((uint)_resid);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            Logging.AddNew(LogType.Computer, "Error deleting computer '" + computerName + "' on Central Site " + _centralSiteServer + ". " + ex.Message, LogLevel.Error, logUser);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Logging.AddNew(LogType.Computer, "Got resource ID " + _resid + " with the name '" + _wmiComputerName + "', but it does not match the requested computer name '" + computerName + "' (Central Site). Will not delete here.", LogLevel.Warning, logUser);
                                                    }
                                                }
                                            }
                                            Logging.AddNew(LogType.Computer, "Computer named '" + computerName + "' was successfully deleted from ConfigMgr.", LogLevel.Information, logUser);
                                        }
                                        else
                                        {
                                            Logging.AddNew(LogType.Computer, "Got resource ID " + _resid.ToString() + " with the name '" + _wmiComputerName + "', but it does not match the requested computer name '" + computerName + "'. Will not delete.", LogLevel.Warning, logUser);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from ConfigMgr on SiteServer " + _siteServer + ". " + ex.Message, LogLevel.Error, logUser);
                                    }
                                }
                                else
                                {
                                    Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from ConfigMgr. The siteserver name for the sitecode " + _sitecode + " could not be found.", LogLevel.Error, logUser);
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from ConfigMgr. The sitecode for the computer could not be found.", LogLevel.Error, logUser);
                            }
                        }
                        else
                        {
                            Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from ConfigMgr. The resourceID for the computer could not be found.", LogLevel.Error, logUser);
                        }
                    }
                }
                else
                {
                    Logging.AddNew(LogType.Computer, "Computer will not be deleted from Configuration Manager according to Computer deletion settings", LogLevel.Information, logUser);
                }

                // delete from AD
                try
                {
                    // The AD stage runs inside its own try, so a failure here is logged and MDT
                    // and database deletion still run.
                    if (Settings.MDT_DeleteFromAD == true)
                    {
                        AD _AD = new AD();

                        Logging.AddNew(LogType.Computer, "Deleting computer " + computerName + " from AD", LogLevel.Information, logUser);
                        // A lookup by name happens only when no item was passed in. The result is
                        // stored in the field, so the database stage below reuses it instead of
                        // querying again.
                        if (portalComputer == null)
                            portalComputer = Core.DAL.Computer.GetItem(computerName);

                        if (portalComputer != null)
                        {
                            string _distinguishedname = portalComputer.DistinguishedName;
                            // An empty DistinguishedName gives an error entry instead of an AD
                            // delete. The rest of the method still runs.
                            if (_distinguishedname != string.Empty)
                            {
                                Logging.AddNew(LogType.Computer, "Deleting AD object '" + _distinguishedname + "'", LogLevel.Information, logUser);
                                try
                                {
                                    _AD.Delete(_distinguishedname);
                                    Logging.AddNew(LogType.Computer, "AD Object has been deleted", LogLevel.Information, logUser);
                                }
                                catch (Exception ex)
                                {
                                    Logging.AddNew(LogType.Computer, "Unable to delete the AD Object. " + ex.Message, LogLevel.Error, logUser);
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "DistinguishedName is not set for this computer. Make sure AD Group Discovery is enabled in ConfigMgr.", LogLevel.Error, logUser);
                            }
                        }
                        else 
                        {
                            Logging.AddNew(LogType.Computer, "Portal computer object with name '" + computerName + "' could not be found.", LogLevel.Error, logUser);
                        }
                    }
                    else
                    {
                        Logging.AddNew(LogType.Computer, "Computer will not be deleted from AD according to Computer deletion settings", LogLevel.Information, logUser);
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from AD. " + ex.Message, LogLevel.Error, logUser);
                }

                // delete from MDT
                if (Settings.MDT_Enabled == true)
                {
                    try
                    {
                        if (Settings.MDT_DeleteFromMDT == true)
                        {
                            // An MDT ID of zero or below means the computer has no MDT record.
                            // With the item constructor, this value is the item's MdtID.
                            if (mdtComputerID > 0)
                            {
                                Logging.AddNew(LogType.Computer, "Deleting computer '" + computerName + "' having MDTID " + mdtComputerID.ToString() + " from MDT", LogLevel.Information, logUser);
                                // A success entry is written only when the MDT delete returns
                                // true. A false result produces no log entry.
                                if (MDT.Query.DeleteComputer(mdtComputerID) == true)
                                    Logging.AddNew(LogType.Computer, "Successfully deleted '" + computerName + "' from MDT", LogLevel.Information, logUser);
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Computer '" + computerName + "' is not registered in MDT, nothing to delete.", LogLevel.Information, logUser);
                            }
                        }
                        else
                        {
                            Logging.AddNew(LogType.Computer, "Computer will not be deleted from MDT according to Computer deletion settings", LogLevel.Information, logUser);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from MDT. " + ex.Message, LogLevel.Error, logUser);
                    }
                }

                // delete portal Computer - this deletes the computer item and its entire subentity
                try
                {
                    ComputerItem _computer = null;
                    // The item used here is either the one passed in or the one found during the
                    // AD stage. If neither exists, a fresh name lookup is made, and a null result
                    // deletes nothing and logs nothing.
                    if (portalComputer != null)
                        _computer = portalComputer;
                    else
                        _computer = Core.DAL.Computer.GetItem(computerName);

                    if (_computer != null)
                    {
                        Logging.AddNew(LogType.Computer, "Deleting computer '" + computerName + "' from database", LogLevel.Information, logUser);
                        _computer.Delete();
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from database. " + ex.Message, LogLevel.Error, logUser);
                }
            }
            catch (Exception ex)
            {
                // This catch handles failures outside the per-stage handlers, such as the resource
                // ID query by name. Once it runs, every stage after the failing point is skipped.
                Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + ". Details: " + ex.Message, LogLevel.Error, logUser);
            }
            finally
            {
                Logging.AddNew(LogType.Computer, "************************************************", LogLevel.Information, logUser);
            }
        }

        /// <summary>
        /// Deletes the computer
        /// </summary>
        public void DeletePortalComputer()
        {
            // The resource ID in this banner is the stored item's ResourceID. This method reads
            // portalComputer directly, so it depends on the ComputerItem constructor.
            Logging.AddNew(LogType.Computer, "**** Deleting computer '" + computerName + "', resourceID = " + cmresourceID + " ****", LogLevel.Information, logUser);
            try
            {
                bool _portalCompExist = false;
                bool _portalCompUnique = false;
                IList<ComputerItem> _listofComps = new List<ComputerItem>();

                // The item's Active flag decides which path is taken: active items process every
                // same-named entry, while inactive items process only themselves.
                if (portalComputer.Active)
                {
                    _portalCompExist = true;
                }

                // Every portal item whose Name equals this computer's name is fetched. This list
                // is used both to check for uniqueness and, for active computers, as the set of
                // items to delete.
                IList<ComputerItem> _multipleCheckEntries = Core.DAL.Computer.GetByField(ComputerItem.Field.Name, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, portalComputer.Name);

                //Check case where only one inactive computer entry exists, if result is one this the portalComputer.Active will reflect false, because the above query is getting active computers only
                if (!_portalCompExist)
                {
                    // An inactive computer counts as unique only when exactly one portal item has
                    // its name. For example, an inactive item with a second same-named entry gives
                    // false, so the AD and MDT stages below are skipped for it.
                    if (_multipleCheckEntries.Count == 1)
                    {
                        _portalCompUnique = true;
                    }
                }

                //get all portal computer entries
                if (_portalCompExist)
                {
                    // For an active computer, every same-named entry is processed by the
                    // Configuration Manager and database stages. For an inactive one, the list
                    // holds only the item that was passed in.
                    _listofComps = _multipleCheckEntries;
                }
                else
                {
                    //only contains one entry (determined from query on inactive computer entries added to the single active one)
                    if (!_listofComps.Contains(portalComputer))
                    {
                        _listofComps.Add(portalComputer);
                    }
                }

                // delete from Configuration Manager
                if (Settings.MDT_DeleteFromConfigMgr == true && portalComputer.CMPresent)
                {
                    // A central server name is used only when the query returns exactly one row.
                    // Otherwise it stays empty, so every site server counts as non-central and the
                    // central delete is skipped.
                    DataTable _centralSite = ConfigMgr.Query.GetCentralSite();
                    string _centralSiteServer = string.Empty;
                    if (_centralSite.Rows.Count == 1)
                        _centralSiteServer = _centralSite.Rows[0]["ServerName"].ToString();

                    // Items not marked CMPresent are skipped without a log entry. The outer
                    // condition checks only portalComputer's flag, not each item's flag.
                    foreach(DAL.ComputerItem _cTDeleteItem in _listofComps)
                    {
                        if (_cTDeleteItem.CMPresent)
                        {
                            Logging.AddNew(LogType.Computer, "Processing computer '" + _cTDeleteItem.Name + "' with resource ID: " + _cTDeleteItem.ResourceID + ".", LogLevel.Debug, logUser);
                            // The stored site code is preferred. The query by ResourceID runs only
                            // when that code is empty, and a non-numeric ResourceID throws here
                            // outside the per-item try, which ends the whole run through the outer
                            // catch.
                            string _sitecode = _cTDeleteItem.SiteCode;
                            if (_sitecode == string.Empty)
                                _sitecode = ConfigMgr.Query.GetComputerSiteCode(int.Parse(_cTDeleteItem.ResourceID));

                            Logging.AddNew(LogType.Computer, "SiteCode: " + _sitecode + ".", LogLevel.Debug, logUser);
                            if (_sitecode != string.Empty)
                            {
                                string _siteServer = ConfigMgr.Query.GetSiteServer(_sitecode);
                                if (_siteServer != string.Empty)
                                {
                                    try
                                    {
                                        Computer _computerSys = new Computer(_siteServer);
                                        _computerSys.logUser = logUser;

                                        // This flag starts true. When the site server is the
                                        // central server, the name check and site delete are
                                        // skipped, and only the central delete below runs for the
                                        // item.
                                        bool _nameMatched = true;
                                        if (_centralSiteServer.ToLower() != _siteServer.ToLower())
                                        {
                                            // get WMI ResourceID
                                            string _wmiComputerName = "";
                                            // The site-local WMI resource ID is looked up from the
                                            // item's CMUniqueIdentifier, and that resolved ID is
                                            // the one deleted on the site server.
                                            uint _wmiResourceID = _computerSys.WMIComputerIDBySMSID(_cTDeleteItem.CMUniqueIdentifier);

                                            _wmiComputerName = _computerSys.WMIComputerName(_wmiResourceID, false);
                                            // The name is compared, ignoring case, with
                                            // computerName, the name of the item given to the
                                            // constructor, not with the name of each item in the
                                            // loop.
                                            if (_wmiComputerName.ToLower() == computerName.ToLower()) // check to avoid a vbs trap where the requested resource is not actually found and the value is empty, resulting in the deletion of the first resource in the array .. very bad!!
                                            {
                                                Logging.AddNew(LogType.Computer, "Site query for computer returned resource ID " + _wmiResourceID.ToString() + ". Deleting the resource on the siteserver " + _siteServer + ".", LogLevel.Information, logUser);
                                                _computerSys.DeleteComputer(_wmiResourceID);
                                                Logging.AddNew(LogType.Computer, "Computer named '" + computerName + "' was successfully deleted from ConfigMgr.", LogLevel.Information, logUser);
                                            }
                                            else
                                            {
                                                Logging.AddNew(LogType.Computer, "Got resource ID " + _cTDeleteItem.ResourceID.ToString() + " with the name '" + _wmiComputerName + "', but it does not match the requested computer name '" + computerName + "'. Will not delete.", LogLevel.Warning, logUser);
                                                // A name mismatch also prevents the central-site
                                                // delete below for this item.
                                                _nameMatched = false;
                                            }
                                        }

                                        // This step runs only for items whose name check did not
                                        // fail above, and only when a single central site is known.
                                        // It deletes by the stored ResourceID on the ConfigMgr_Server
                                        // setting, not on the server found in the query.
                                        if (_nameMatched && _centralSiteServer != string.Empty)
                                        {
                                            Logging.AddNew(LogType.Computer, "Deleting '" + _cTDeleteItem.Name + "' (ID " + _cTDeleteItem.ResourceID + ") from Central Site (" + _centralSiteServer + ").", LogLevel.Information, logUser);
                                            try
                                            {
                                                _computerSys = new Computer(Settings.ConfigMgr_Server);
                                                _computerSys.logUser = logUser;
                                                // The stored ResourceID string is parsed to an int
                                                // and cast to uint for the delete call. The delete
                                                // runs on the ConfigMgr_Server setting, not on the
                                                // queried central server.
                                                _computerSys.DeleteComputer((uint)int.Parse(_cTDeleteItem.ResourceID));
                                            }
                                            catch (Exception ex)
                                            {
                                                Logging.AddNew(LogType.Computer, "Error deleting computer '" + computerName + "' on Central Site " + _centralSiteServer + ". " + ex.Message, LogLevel.Error, logUser);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from ConfigMgr on SiteServer " + _siteServer + ". " + ex.Message, LogLevel.Error, logUser);
                                    }
                                }
                                else
                                {
                                    Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from ConfigMgr. The siteserver name for the sitecode " + _sitecode + " could not be found.", LogLevel.Error, logUser);
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from ConfigMgr. The sitecode for the computer could not be found.", LogLevel.Error, logUser);
                            }
                        }
                    }
                }
                else
                {
                    // CMPresent is checked first, so an item absent from Configuration Manager
                    // logs that reason even when deletion from Configuration Manager is also
                    // switched off.
                    if (!portalComputer.CMPresent)
                    {
                        Logging.AddNew(LogType.Computer, "The Computer is not present in Configuration Manager.", LogLevel.Information, logUser);
                    }
                    else if(Settings.MDT_DeleteFromConfigMgr == false)
                    {
                        Logging.AddNew(LogType.Computer, "Computer will not be deleted from Configuration Manager according to Computer deletion settings", LogLevel.Information, logUser);
                    }
                }

                // only delete if either a portal entry exists or if the entry found for delete from the query is the same that has been provided as the portalComputer (which means that in case of an inactive entry the query will get that item instead of null, filtering inactive items!
                // while the other method would result in multiple inactive entries including the requested one!
                if (_portalCompExist || _portalCompUnique)
                {
                    // delete from AD
                    try
                    {
                        // This AD delete uses portalComputer's DistinguishedName directly, with no
                        // lookup by name. It runs only for active or unique computers.
                        if (Settings.MDT_DeleteFromAD == true)
                        {
                            AD _AD = new AD();

                            Logging.AddNew(LogType.Computer, "Deleting computer " + computerName + " from AD", LogLevel.Information, logUser);
                            string _distinguishedname = portalComputer.DistinguishedName;

                            if (_distinguishedname != string.Empty)
                            {
                                Logging.AddNew(LogType.Computer, "Deleting AD object '" + _distinguishedname + "'", LogLevel.Information, logUser);
                                try
                                {
                                    _AD.Delete(_distinguishedname);
                                    Logging.AddNew(LogType.Computer, "AD Object has been deleted", LogLevel.Information, logUser);
                                }
                                catch (Exception ex)
                                {
                                    Logging.AddNew(LogType.Computer, "Unable to delete the AD Object. " + ex.Message, LogLevel.Error, logUser);
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "DistinguishedName is not set for this computer. Make sure AD Group Discovery is enabled in ConfigMgr.", LogLevel.Error, logUser);
                            }
                        }
                        else
                        {
                            Logging.AddNew(LogType.Computer, "Computer will not be deleted from AD according to Computer deletion settings", LogLevel.Information, logUser);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from AD. " + ex.Message, LogLevel.Error, logUser);
                    }

                    // delete from MDT
                    if (Settings.MDT_Enabled == true)
                    {
                        try
                        {
                            if (Settings.MDT_DeleteFromMDT == true)
                            {
                                // mdtComputerID holds the MdtID of the item given to the
                                // constructor. Zero or below is logged as not registered in MDT.
                                if (mdtComputerID > 0)
                                {
                                    Logging.AddNew(LogType.Computer, "Deleting computer '" + computerName + "' having MDTID " + mdtComputerID.ToString() + " from MDT", LogLevel.Information, logUser);
                                    if (MDT.Query.DeleteComputer(mdtComputerID) == true)
                                        Logging.AddNew(LogType.Computer, "Successfully deleted '" + computerName + "' from MDT", LogLevel.Information, logUser);
                                }
                                else
                                {
                                    Logging.AddNew(LogType.Computer, "Computer '" + computerName + "' is not registered in MDT, nothing to delete.", LogLevel.Information, logUser);
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Computer will not be deleted from MDT according to Computer deletion settings", LogLevel.Information, logUser);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from MDT. " + ex.Message, LogLevel.Error, logUser);
                        }
                    }
                }

                // delete portal Computer - this deletes the computer item and its entire subentity
                try
                {
                    // Database deletion runs whether or not the active-or-unique check passed.
                    // Because one try wraps the whole loop, a failing Delete stops the remaining
                    // items, and each entry logs portalComputer's Id rather than the Id of the
                    // item in the loop.
                    foreach (DAL.ComputerItem _cTDeleteItem in _listofComps)
                    {
                        Logging.AddNew(LogType.Computer, "Deleting computer '" + computerName + "' (PortalID: " + portalComputer.Id.ToString() + ") from database", LogLevel.Information, logUser);
                        _cTDeleteItem.Delete();
                    }
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + " from database. " + ex.Message, LogLevel.Error, logUser);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error deleting computer " + computerName + ". Details: " + ex.Message, LogLevel.Error, logUser);
            }
            finally
            {
                // This runs in finally, even after a failure. It removes every cached custom entry
                // whose key starts with either of these two prefixes.
                Caching.RemoveAllCustomStartingWith("allowedComputer");
                Caching.RemoveAllCustomStartingWith("skipget_computerview");

                Logging.AddNew(LogType.Computer, "************************************************", LogLevel.Information, logUser);
            }
        }
    }
}
