/*
 * Keeps the portal's computer table in step with ConfigMgr and, when enabled, MDT, then derives a
 * State value for each portal record. SyncComputers is the entry point. SyncComputersSCCM runs
 * first and fills the static list of ConfigMgr resource IDs seen this run, plus the list of
 * computers inserted or updated. SyncComputersMDT then copies MDT identity data onto records with
 * matching names, or inserts records for MDT-only computers. Marking, pruning and the history
 * timestamp run only when ConfigMgr data was reloaded or an update is forced; SetState runs every
 * cycle, and MergeBIOSGUIDs pushes ConfigMgr BIOS GUIDs into MDT last. The static timestamps and
 * flags persist between runs to decide whether a cycle can be skipped, while the collections are
 * rebuilt on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using GarneRel.Core.DAL;
using GarneRel.Core;
using GarneRel.ConfigMgr;
using service.classes;
using Log = service.classes.Log;
using Computer = GarneRel.Core.DAL.Computer;

namespace GarneRel.Caching.Service
{
    /// <summary>
    /// Every member is static, so one set of timestamps, flags and collections is shared by all
    /// callers in the process; two overlapping calls to SyncComputers would read and rebuild the
    /// same lists.
    /// </summary>
    class Computers
    {
        /// <summary>
        /// Created once, from GlobalSettings.DBConnString, when the class is first used; every raw
        /// UPDATE and INSERT statement built in this class is executed through this helper.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        //State
        public static bool _debug;
        /// <summary>
        /// Set by CancelSyncComputers, reset to false at the start of both sync methods, and
        /// checked once per ConfigMgr row in SyncComputersSCCM; the MDT loop never reads it.
        /// </summary>
        private static bool _isCancelled = false;
        /// <summary>
        /// Copied from settings inside SyncComputers only while MDT is enabled, so with MDT
        /// disabled it keeps whatever value an earlier run left; MergeBIOSGUIDs is additionally
        /// gated on MDT_Enabled.
        /// </summary>
        private static bool _allowSMBIOSMerge = false;
        /// <summary>
        /// When true, MergeBIOSGUIDs blanks the MDT MacAddress identity of each matched computer it
        /// visits, whether or not the GUID itself had to be rewritten.
        /// </summary>
        private static bool _clearMDTMACOnSMBIOSMerge = false;
        /// <summary>
        /// Last System_DISC update time accepted for ConfigMgr. It starts at DateTime.MinValue, so
        /// on the first run any real table timestamp compares greater and a full pass runs;
        /// afterwards a pass runs only when the table reports a later time.
        /// </summary>
        private static DateTime _configMgrDbLastUpdated = DateTime.MinValue;
        /// <summary>
        /// Same role for the MDT ComputerSettings table, compared and advanced in SyncComputersMDT.
        /// </summary>
        private static DateTime _mdtDbLastUpdated = DateTime.MinValue;
        /// <summary>
        /// Hold the decision of the latest timestamp check for each source; _cmupdate additionally
        /// gates marking, deletion and the history timestamp in SyncComputers.
        /// </summary>
        private static bool _mdtupdate;
        private static bool _cmupdate;

        //Collections
        private static List<string> _portalComputersFoundInSccm = new List<string>();
        /// <summary>
        /// The ConfigMgr ID list declared just before collects each ItemKey that SyncComputersSCCM
        /// finished processing this run and is what MarkUnpresentCMComputers checks presence
        /// against; this MDT list receives names through AddMDTComputer.
        /// </summary>
        private static List<string> _portalComputersFoundInMdt = new List<string>();
        /// <summary>
        /// Portal ResourceID mapped to Name, built in MarkUnpresentCMComputers from the portal
        /// table; when several rows share a ResourceID the first row's name is kept.
        /// </summary>
        private static Dictionary<string, string> _portalComputers = new Dictionary<string, string>();
        /// <summary>
        /// ConfigMgr ItemKey mapped to the name, ID and BIOS GUID of each computer inserted or
        /// updated this run; MergeBIOSGUIDs walks only these entries, so computers left unchanged
        /// in ConfigMgr are not pushed to MDT.
        /// </summary>
        private static Dictionary<string, CMComputerSMBIOSItem> _newOrUpdatedCMComputers = new Dictionary<string, CMComputerSMBIOSItem>();
        /// <summary>
        /// ResourceID to Name of every portal computer flagged as missing from ConfigMgr during
        /// this run.
        /// </summary>
        private static Dictionary<string, string> _unpresentCMComputer = new Dictionary<string, string>();

        /// <summary>
        /// Returns false only when an exception reaches this level. The bool results of the two
        /// sync methods are not checked, so a cancelled or failed ConfigMgr pass still lets the MDT
        /// pass, SetState and the merge run, and the called steps catch and log most of their own
        /// errors.
        /// </summary>
        public static bool SyncComputers()
        {
            // Rebuilding the collections first makes the seen lists and the merge list describe
            // only this run; otherwise a computer seen in an earlier run would never be flagged as
            // missing later.
            _portalComputersFoundInSccm = new List<string>();
            _portalComputersFoundInMdt = new List<string>();
            _unpresentCMComputer = new Dictionary<string, string>();
            _portalComputers = new Dictionary<string, string>();
            _newOrUpdatedCMComputers = new Dictionary<string, CMComputerSMBIOSItem>();

            // Any exception escaping a step ends the remaining steps of this run and makes the
            // method return false.
            try
            {
                // ConfigMgr runs before MDT and before marking because it fills the seen-ID list
                // and the new-or-updated list that the later steps read.
                SyncComputersSCCM();
                if (Core.Settings.MDT_Enabled)
                {
                    SyncComputersMDT();
                    // The merge flags are read after the MDT pass; when MDT is disabled they are
                    // not refreshed here.
                    _allowSMBIOSMerge = Core.Settings.AutoFillMDTBIOSGUID;
                    _clearMDTMACOnSMBIOSMerge = Core.Settings.ClearMDTMACOnBIOSMerge;
                }
                // Marking and deletion need a ConfigMgr pass that actually ran, because on a
                // skipped cycle the seen-ID list stays empty and there would be nothing to compare
                // against.
                if (_cmupdate || CacheService.forceUpdate)
                {
                    // Marking runs first so that the CMPresent values DeleteUnpresentComputers
                    // filters on already reflect the computers missing from this run.
                    MarkUnpresentCMComputers();
                    DeleteUnpresentComputers();
                    // The history timestamp is written only for cycles where the ConfigMgr data
                    // was processed.
                    SetLastTableUpdateTimeStamp();
                }
                // SetState runs on every cycle, even when both sources were skipped, and
                // re-evaluates every portal record from its stored fields.
                SetState();
                if ((Core.Settings.MDT_Enabled) && (_allowSMBIOSMerge))
                {
                    // The merge runs after SetState and writes only to MDT, so a GUID conflict
                    // shown in the portal clears on a later cycle, once the MDT pass re-reads the
                    // UUID into the portal record.
                    MergeBIOSGUIDs();
                }

            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "ComputerTask :Error in 'Computers.SyncComputers");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the ResourceID-to-Name map of portal computers and flags each one whose
        /// ResourceID was not seen in ConfigMgr this run. When nothing was seen at all the method
        /// does nothing, so an empty ConfigMgr result does not flag the whole portal. Errors are
        /// logged as progress and not rethrown.
        /// </summary>
        private static void MarkUnpresentCMComputers()
        {
            try
            {
                if (_portalComputersFoundInSccm.Count > 0)
                {
                    Log.WriteProgress("ComputerTask : MarkUnpresentCMComputers : Checking and marking computers unpresent in ConfigMgr.");

                    // The portal table is read fresh here, after SyncComputersSCCM, so records it
                    // inserted during this run are included and are found in the seen list.
                    DataTable dt = Core.Query.GetComputers();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Duplicate ResourceIDs keep the first row's name and do not raise an
                        // exception on Add.
                        if (!_portalComputers.ContainsKey(dr["ResourceID"].ToString()))
                            _portalComputers.Add(dr["ResourceID"].ToString(), dr["Name"].ToString());
                    }

                    

                    foreach (KeyValuePair<string, string> computerItem in _portalComputers)
                    {
                        // List.Contains is a linear scan, so this check costs time proportional to
                        // the number of ConfigMgr IDs for each portal computer.
                        if (!_portalComputersFoundInSccm.Contains(computerItem.Key))
                        {
                            // The database flag is written before the in-memory record, so an
                            // exception later in the loop still leaves the earlier flags written.
                            ComputerItem.SetCMPresentState(false, computerItem.Key);
                            Log.WriteProgress("ComputerTask : MarkUnpresentCMComputers : Marking '" + computerItem.Value + "' as unpresent in ConfigMgr.");

                            if (!_unpresentCMComputer.ContainsKey(computerItem.Key))
                                _unpresentCMComputer.Add(computerItem.Key, computerItem.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteProgress("ComputerTask : MarkUnpresentCMComputers : " + ex.Message);
            }
        }

        /// <summary>
        /// Picks portal records with CMPresent false and deletes them with their department links,
        /// keeping a record while MDT still knows its name. Per unpresent record: with no MDT ID it
        /// is deleted; otherwise all records of that name are loaded. If none of them is both
        /// CMPresent and Active, the whole set is deleted when MDT (if enabled) has no such
        /// computer. If an active one exists, this record is deleted when MDT lacks the name or is
        /// disabled, or, when MDT has it, only if several records share the name.
        /// </summary>
        private static void DeleteUnpresentComputers()
        {
            try
            {
                Log.WriteProgress("ComputerTask : DeleteUnpresentComputers : Checking and deleting 'unpresent' computers.");

                // Candidates are collected first and deleted afterwards, so no record is deleted
                // while the query results are still being walked.
                List<ComputerItem> delete = new List<ComputerItem>();
                var selectQ = new SelectQueryBuilder();
                // Both conditions are on CMPresent; whatever the query builder makes of them, the
                // loop below re-checks CMPresent per item, so only records with CMPresent false
                // are acted on.
                selectQ.AddWhere(ComputerItem.Field.CMPresent.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EQUALS, null, 1);
                selectQ.AddWhere(ComputerItem.Field.CMPresent.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EQUALS, false, 2);
                var computers = GarneRel.Core.DAL.Computer.GetAll(selectQ);

                foreach (ComputerItem computer in computers)
                {
                    if (!computer.CMPresent)
                    {
                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : DeleteUnpresentComputers : the computer '" + computer.Name + "' is marked as CM unpressent, checking MDT relation.");
                        // A record with no MDT link (MdtID 0) has nothing that keeps it, so it is
                        // listed for deletion without further checks.
                        if (computer.MdtID == 0)
                        {
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : DeleteUnpresentComputers :  Adding computer '" + computer.Name + "' to deletion list.");
                            delete.Add(computer);
                        }
                        else
                        {
                            // Check if there is any duplicate record of this computer
                            bool add = false;
                            // Starts true and turns false as soon as any record with this name is
                            // both present in ConfigMgr and active.
                            bool nameDuplicateCheck = true;
                            // Every portal record with exactly this name; the rest of the branch
                            // decides from this set, and from MDT, what to delete.
                            var nameDuplicates = GarneRel.Core.DAL.Computer.GetByField(ComputerItem.Field.Name, CodeEngine.Framework.QueryBuilder.Enums.Comparison.EQUALS, computer.Name);
                            // If there is any active record, check whether record should be purged or not
                            foreach (ComputerItem nameDuplicate in nameDuplicates)
                            {
                                if (nameDuplicate.CMPresent && nameDuplicate.Active)
                                {
                                    nameDuplicateCheck = false;
                                    break;
                                }
                            }

                            // True here means no record with this name is active in ConfigMgr, so
                            // the outcome depends on MDT alone.
                            if (nameDuplicateCheck)
                            {
                                if (Core.Settings.MDT_Enabled)
                                {
                                    // Check if the computer is available in Micr MDT
                                    int mdtMachineId = MDT.Query.GetComputerIDByName(computer.Name);
                                    // Falls back to matching the MDT Description field when the
                                    // name lookup returns 0; only when both lookups return 0 is
                                    // the computer treated as absent from MDT.
                                    if (mdtMachineId == 0)
                                        mdtMachineId = MDT.Query.ComputerExists("Description", computer.Name);

                                    if (mdtMachineId == 0)
                                    {
                                        add = true;
                                        Log.WriteProgress("ComputerTask : DeleteUnpresentComputers : The computer '" + computer.Name + "' is not present in MDT and no name duplicate are found active.");
                                    }
                                }
                                else
                                {
                                    add = true;
                                    Log.WriteProgress("ComputerTask : DeleteUnpresentComputers : No name duplicate are found for the computer '" + computer.Name + "'.");
                                }

                                // All same-name records are listed, not just this one, so one pass
                                // clears every inactive copy. The list is not de-duplicated: if
                                // several unpresent records share a name, each adds the whole set
                                // again, and every entry is handled on its own in the deletion
                                // loop.
                                if (add)
                                {
                                    foreach (ComputerItem nameDuplicate in nameDuplicates)
                                    {
                                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : DeleteUnpresentComputers :  Adding computer '" + nameDuplicate.Name + "' (databaseID: " + nameDuplicate.Id.ToString() + ") to deletion list.");
                                        delete.Add(nameDuplicate);
                                    }
                                }
                            }
                            else
                            {
                                // If there is any active record, check whether this record should considered for purge
                                if (Core.Settings.MDT_Enabled)
                                {
                                    // Check if the computer is available in Micr MDT
                                    int mdtMachineId = MDT.Query.GetComputerIDByName(computer.Name);
                                    // Same two-step MDT lookup as above: by name first, then by
                                    // Description when the name gives 0.
                                    if (mdtMachineId == 0)
                                        mdtMachineId = MDT.Query.ComputerExists("Description", computer.Name);

                                    if (mdtMachineId == 0)
                                    {
                                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : DeleteUnpresentComputers :  Computer '" + computer.Name + "' is not present in MDT.");
                                        add = true;
                                    }
                                }
                                else
                                {
                                    add = true;
                                }

                                // With MDT still holding the name, this record is deleted only
                                // when more than one record shares it; for example, two records
                                // named LAB01 means this one is deleted, while a single record is
                                // kept.
                                if (!add)
                                {
                                    if (nameDuplicates.Count > 1)
                                    {
                                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : DeleteUnpresentComputers :  Adding computer '" + computer.Name + "' to deletion list.");
                                        delete.Add(computer);
                                    }
                                }
                                else
                                {
                                    if (_debug) Log.WriteProgress("(Debug)ComputerTask : DeleteUnpresentComputers :  Adding computer '" + computer.Name + "' to deletion list.");
                                    delete.Add(computer);
                                }
                            }
                        }
                    }
                }

                // The count includes repeated entries when the same record was listed more than
                // once.
                Log.WriteProgress("ComputerTask : DeleteUnpresentComputers : " + delete.Count.ToString() + " computers added to deletion list.");
                // Department links are cleared before the record is deleted, so no link is left
                // pointing at a removed computer. Each deletion has its own try/catch, so one
                // failure is logged and the rest of the list is still processed.
                foreach (ComputerItem computerItem in delete)
                {
                    // The name is captured before Delete so both the success and the failure
                    // message can use it.
                    string computerItemName = computerItem.Name;
                    try
                    {
                        ComputerToDepartment.ClearComputerLinks(computerItem.Id);
                        computerItem.Delete();
                        Log.WriteProgress("ComputerTask : DeleteUnpresentComputers : Computer '" + computerItemName + "' has been deleted from the database.");
                    }
                    catch (Exception ex)
                    {
                        Log.WriteProgress("ComputerTask : DeleteUnpresentComputers : Unable to delete computer '" + computerItemName + "'. " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteProgress("ComputerTask : DeleteUnpresentComputers : " + ex.Message);
            }
        }

        /// <summary>
        /// For each computer inserted or updated in ConfigMgr this run, writes its BIOS GUID into
        /// the MDT UUID identity when the two differ; the MDT record is found by name lookup. Empty
        /// GUIDs and names for which MDT returns 0 or less are skipped. Each item has its own
        /// try/catch, so one MDT failure does not stop the rest.
        /// </summary>
        private static void MergeBIOSGUIDs()
        {
            Log.WriteProgress("ComputerTask : MergeBIOSGUIDs : Inserting ConfigMgr BIOS GUID into MDT where applicable.");
            // Walks only this run's new or updated entries, so a computer whose ConfigMgr data did
            // not change is never re-merged, even if someone edits its MDT UUID.
            foreach (var item in _newOrUpdatedCMComputers)
            {
                try
                {
                    // SMBIOSGUID starts as an empty string in CMComputerSMBIOSItem and stays empty
                    // when ConfigMgr held a database null, because DBNull converts to an empty
                    // string.
                    if (item.Value.SMBIOSGUID != string.Empty)
                    {
                        // Get exaxt resource ID
                        int mdtMachineId = MDT.Query.GetComputerIDByName(item.Value.Name);

                        // Unlike DeleteUnpresentComputers, there is no fallback to a Description
                        // lookup here, so only an exact MDT name match is merged.
                        if (mdtMachineId > 0)
                        {
                            // Compare stored values in database with those found in MDT
                            string mdtGuid = MDT.Query.GetComputerIdentityProperty(mdtMachineId, "UUID");
                            // Exact, case-sensitive string comparison: the same GUID in different
                            // letter case counts as different and is rewritten.
                            if (mdtGuid != item.Value.SMBIOSGUID)
                            {
                                Log.WriteProgress("ComputerTask : MergeBIOSGUIDs : Setting BIOS GUID for computer '" + item.Value.Name + "' in MDT (BIOS GUID: " + item.Value.SMBIOSGUID + ").");
                                MDT.Query.UpdateComputerIdentity(mdtMachineId, "UUID", item.Value.SMBIOSGUID);

                                // The MAC clearing happens in both branches, so with the setting
                                // on, every matched computer loses its MDT MacAddress in each run
                                // where it appears in the merge list, even when the GUID was
                                // already correct.
                                if (_clearMDTMACOnSMBIOSMerge)
                                {
                                    Log.WriteProgress("ComputerTask : MergeBIOSGUIDs : Clearing MAC Address field for computer '" + item.Value.Name + "' in MDT.");
                                    MDT.Query.UpdateComputerIdentity(mdtMachineId, "MacAddress", string.Empty);
                                }
                            }
                            else
                            {
                                if (_debug) Log.WriteProgress("(Debug)ComputerTask : MergeBIOSGUIDs : BIOS GUID for computer '" + item.Value.Name + "' in MDT is identically to the one in ConfigMgr.");

                                if (_clearMDTMACOnSMBIOSMerge)
                                {
                                    Log.WriteProgress("ComputerTask : MergeBIOSGUIDs : Clearing MAC Address field for computer '" + item.Value.Name + "' in MDT.");
                                    MDT.Query.UpdateComputerIdentity(mdtMachineId, "MacAddress", string.Empty);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteError(ex, "ComputerTask : MergeBIOSGUIDs : Error in 'Computers.MergeBIOSGUIDs'");
                }
            }
        }

        /// <summary>
        /// Stamps the ComputerTableUpdate row of [DatabaseHistory] with the current local time;
        /// called only after a ConfigMgr pass that ran. A failure is logged and not rethrown.
        /// </summary>
        private static void SetLastTableUpdateTimeStamp()
        {
            try
            {
                var updateQ = new UpdateQueryBuilder();
                updateQ.Table = "[DatabaseHistory]";
                // The converter is given a DateTime here, while the sync code passes raw strings
                // to its string counterpart; both produce the text that the query builder writes
                // into SQL.
                updateQ.SetField("TimeStamp", Core.Utilities.DateTimeConverter.DatetimeValueToDatabaseString(DateTime.Now, false, null));
                updateQ.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause("Name", CodeEngine.Framework.QueryBuilder.Enums.Comparison.EQUALS, "ComputerTableUpdate"));

                SqlHelper.ExecuteNonQuery(updateQ.BuildQuery());
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "ComputerTask : SetLastTableUpdateTimeStamp : Unable to update timestamp.");
            }
        }

        /// <summary>
        /// This method will set the state of all computers, marking computers where settings are not consistent as conflict
        /// </summary>
        private static void SetState()
        {
            // Holds the name of the computer being processed so the catch block can report it; an
            // exception ends the whole loop, and the remaining computers keep their old State.
            string computerName = string.Empty;
            try
            {
                // Every portal record is loaded, including ones that both sync passes skipped this
                // cycle.
                var computers = Computer.GetAll();
                foreach (ComputerItem computer in computers)
                {
                    // The checks run in a fixed order and each later match overwrites State, so
                    // the last matching rule wins. Example: Active false, Obsolete false,
                    // CMDecommissioned 0, CMPresent true, MDT disabled: the first rule sets
                    // Inactive, then the registration rule replaces it with Registered or
                    // Discovered.
                    bool dirty = false;
                    computerName = computer.Name;

                    // CMDecommissioned is compared as an integer: 1 marks the record inactive
                    // here, and only 0 allows the registration rule further down; any other value
                    // meets neither rule.
                    if ((!computer.Active) || computer.Obsolete || computer.CMDecommissioned == 1)
                    {
                        dirty = true;
                        computer.State = "Inactive";
                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : SetState : Computer '" + computer.Name + "' is inactive based on the following: Active=" + computer.Active.ToString() + ", Obsolete=" + computer.Obsolete.ToString() + ", Decommissioned=" + computer.CMDecommissioned);
                    }

                    // The GUID and MAC consistency checks apply only with MDT enabled, because the
                    // MDT columns are filled only by the MDT pass.
                    if (Core.Settings.MDT_Enabled)
                    {
                        // GUIDs are compared only when both sides are non-empty, using an exact
                        // string comparison in which a case difference counts as a conflict; when
                        // either side is empty, the MAC check below is used instead.
                        if ((computer.SMBIOSGUID != string.Empty) && (computer.MDTSMBIOSGUID != string.Empty))
                        {
                            // Check if SMBIOSUUID and MDT UUID is compliant
                            if (computer.SMBIOSGUID != computer.MDTSMBIOSGUID)
                            {
                                dirty = true;
                                computer.State = "Conflict";
                                if (_debug) Log.WriteProgress("(Debug)ComputerTask : SetState : Computer '" + computer.Name + "' has a conflict based on the following: CM BIOS GUID '" + computer.SMBIOSGUID + "' is different from MDT UUID '" + computer.MDTSMBIOSGUID + "'.");
                            }
                        }
                        else
                        {
                            // Check if MAC is compliant across ConfigMgr and MDT
                            if (computer.MACAddress != string.Empty)
                            {
                                bool foundMac = false;
                                // The ConfigMgr field may hold several MACs separated by ';'.
                                // Blank entries are skipped, but each comparison uses the
                                // untrimmed entry and is exact: 'AA:01;BB:02' against an MDT value
                                // of 'BB:02' matches, while 'AA:01; BB:02' would not, because of
                                // the space.
                                string[] macList = computer.MACAddress.Split(';');
                                foreach (string mac in macList)
                                {
                                    if (mac.Trim() != string.Empty)
                                    {
                                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : SetState : Computer '" + computer.Name + "' CM MAC Address record '" + mac + "' MDT MAC is '" + computer.MDTMacaddress + "'.");
                                        if (mac == computer.MDTMacaddress)
                                        {
                                            foundMac = true;
                                            break;
                                        }
                                    }
                                }
                                
                                // A ConfigMgr MAC list with no match is a conflict, including when
                                // the MDT MAC is empty; an empty ConfigMgr MAC skips the check
                                // entirely.
                                if (!foundMac)
                                {
                                    dirty = true;
                                    computer.State = "Conflict";
                                    if (_debug) Log.WriteProgress("(Debug)ComputerTask : SetState : Computer '" + computer.Name + "' has a conflict based on the following: CM MAC '" + computer.MACAddress + "' is different from MDT MAC '" + computer.MDTMacaddress + "'.");
                                }
                            }
                        }
                    }

                    // Records inserted by SyncComputersMDT carry no ResourceID, and any record
                    // missing from ConfigMgr has CMPresent false; both count as conflicts.
                    if (!computer.CMPresent || computer.ResourceID == string.Empty)
                    {
                        dirty = true;
                        computer.State = "Conflict";
                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : SetState : Computer '" + computer.Name + "' has a conflict based on the following: CMPresent=" + computer.CMPresent.ToString() + ", ResourceID=" + computer.ResourceID + ".");
                    }

                    if (Core.Settings.MDT_Enabled)
                    {
                        // With MDT enabled, a record needs both InMDT and a non-zero MdtID to
                        // avoid a conflict here.
                        if (!computer.InMDT || computer.MdtID == 0)
                        {
                            dirty = true;
                            computer.State = "Conflict";
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : SetState : Computer '" + computer.Name + "' has a conflict based on the following: InMDT=" + computer.InMDT.ToString() + ", MDT ID=" + computer.MdtID + ".");
                        }
                    }

                    // A ConfigMgr record that is not active, obsolete or decommissioned is classed
                    // by its numeric ResourceID: 2000000000 or more gives Discovered, anything
                    // lower or non-numeric gives Registered. Examples: "2000000123" gives
                    // Discovered, "16777220" gives Registered, and a non-numeric value gives
                    // Registered. Because it runs after the conflict rules, it can replace an MDT
                    // conflict.
                    if (computer.CMPresent && !computer.Active && !computer.Obsolete && computer.CMDecommissioned == 0)
                    {
                        dirty = true;
                        int resourceId = 0;
                        if (int.TryParse(computer.ResourceID, out resourceId))
                        {
                            if (resourceId >= 2000000000)
                                computer.State = "Discovered";
                            else
                                computer.State = "Registered";
                        }
                        else
                            computer.State = "Registered";
                    }

                    // No rule matched, so the record is Active; the row is written only when State
                    // is not already Active, so a record that stays healthy costs no UPDATE. A
                    // flagged record is written on every run, even when its State did not change.
                    if ((!dirty) & (computer.State != "Active"))
                    {
                        dirty = true;
                        computer.State = "Active";
                    }

                    // Now save the changed state
                    if (dirty)
                    {
                        if (computer.State == string.Empty)
                            computer.State = "Registered";
                        Log.WriteProgress("ComputerTask : SetState : State for computer '" + computer.Name + "' changed to '" + computer.State + "'.");
                        // Only the State column is written, matched on ID, so the other fields of
                        // the loaded item are never written back.
                        var updateQ = new UpdateQueryBuilder();
                        updateQ.Table = "[" + ComputerItem.TableName + "]";
                        updateQ.SetField(ComputerItem.Field.State.ToString(), computer.State);
                        updateQ.AddWhere(ComputerItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EQUALS, computer.Id);
                        SqlHelper.ExecuteNonQuery(updateQ.BuildQuery());
                    }
                }

            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "ComputerTask : SetState : Error occured while processing computer named '" + computerName + "'.");
            }
        }

        /// <summary>
        /// Records an ItemKey as seen in ConfigMgr, once per run; List.Contains makes each call a
        /// linear scan over the IDs gathered so far.
        /// </summary>
        private static void AddComputer(string resourceID)
        {
            if (!_portalComputersFoundInSccm.Contains(resourceID))
            {
                if (_debug) Log.WriteProgress("(Debug)ComputerTask : AddComputer : Computer with ResourceID '" + resourceID + "' added to ConfigMgr computer list.");
                _portalComputersFoundInSccm.Add(resourceID);
            }
            else
            {
                if (_debug) Log.WriteProgress("(Debug)ComputerTask : AddComputer : Computer with ResourceID  '" + resourceID + "' is already present in ConfigMgr computer list.");
            }
        }

        /// <summary>
        /// Keeps the first item recorded for a resource ID; later calls with the same key are
        /// ignored, so the data queued first is what the merge uses.
        /// </summary>
        private static void AddNewOrUpdatedComputer(string resourceID, CMComputerSMBIOSItem data)
        {
            // Add if not present already - ignore if exists
            if (!_newOrUpdatedCMComputers.ContainsKey(resourceID))
            {
                _newOrUpdatedCMComputers.Add(resourceID, data);
            }
        }

        /// <summary>
        /// Records an MDT name once per run, logging a repeat in debug mode, in the same way
        /// AddComputer does for ConfigMgr IDs.
        /// </summary>
        private static void AddMDTComputer(string name)
        {
            if (!_portalComputersFoundInMdt.Contains(name))
            {
                if (_debug) Log.WriteProgress("(Debug)ComputerTask : AddComputer : Computer with name '" + name + "' added to MDT computer list.");
                _portalComputersFoundInMdt.Add(name);
            }
            else
            {
                if (_debug) Log.WriteProgress("(Debug)ComputerTask : AddComputer : Computer with name  '" + name + "' is already present in MDT computer list.");
            }
        }

        /// <summary>
        /// Copies MDT identity data (ID, MAC, UUID, OU and a number taken from the name) onto
        /// portal records whose Name equals the MDT Description. It inserts an inactive portal
        /// record for each MDT computer with no match. The pass is skipped when the
        /// ComputerSettings timestamp is not newer than the last one accepted, unless an update is
        /// forced. Per-row errors are logged and the loop continues; false is returned only when an
        /// error escapes the setup.
        /// </summary>
        public static bool SyncComputersMDT()
        {
            
            _isCancelled = false;

            try
            {
                //Get the list of all the computers from the database   
                Log.WriteProgress("ComputerTask : SyncComputersMDT : Preparing to get list of computers from MDT to Web Portal.");

                // The permission check is the one on the ConfigMgr query class; without the
                // permission no timestamp is read and the pass always runs.
                if (GarneRel.ConfigMgr.Query.HasViewStatePermission())
                {
                    //Get the last table update time stamp in MDT
                    if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersMDT : Getting last table update time stamp on table [ComputerSettings]");
                    // The result is compared against two fixed dates below, which the code treats
                    // as special values rather than real update times.
                    DateTime mdtDateTime = MDT.Query.GetLastTableUpdate("ComputerSettings");

                    // A 1970-01-01 value on either side takes this path. A table timestamp of
                    // 1970-01-01 is logged as unavailable, forces the pass and stores the local
                    // current time as the baseline, which the next run compares against.
                    if ((mdtDateTime == new DateTime(1970, 01, 01)) || (_mdtDbLastUpdated == new DateTime(1970, 01, 01)))
                    {
                        if (mdtDateTime == new DateTime(1970, 01, 01))
                        {
                            Log.WriteProgress("ComputerTask : SyncComputersMDT : Unable to retrieve LastUpdate timestamp on table 'ComputerSettings'. Doing update anyway.");
                            _mdtupdate = true;
                            _mdtDbLastUpdated = DateTime.Now;
                        }
                        else if (mdtDateTime == new DateTime(2010, 01, 01))
                        {
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Table [System_DISC] last updated is null, signal full scan.");
                            _mdtupdate = true;
                        }
                        else
                        {
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersMDT : Table [ComputerSettings] last updated " + mdtDateTime);
                        }
                        // A baseline equal to 1970-01-01 also forces the pass, whichever table
                        // value arrived.
                        if (_mdtDbLastUpdated == new DateTime(1970, 01, 01))
                            _mdtupdate = true;
                    }
                    else
                    {
                        // Normal path: a newer table timestamp runs the pass and becomes the new
                        // baseline, while an equal or older one skips it. Example: baseline 10:00
                        // and table 10:05 runs the pass and stores 10:05; table 10:05 again on the
                        // next cycle skips it.
                        if ((mdtDateTime > _mdtDbLastUpdated) || (mdtDateTime.Equals(new DateTime(1970, 01, 01))))
                        {
                            if (_debug)
                            {
                                if (mdtDateTime > _configMgrDbLastUpdated)
                                    Log.WriteProgress("(Debug)ComputerTask : SyncComputersMDT : [ComputerSettings] last updated timestamp: " + mdtDateTime + " is greater than recorded update timestamp: " + _mdtDbLastUpdated + ". Update will be processed.");
                                else if (mdtDateTime.Equals(new DateTime(1970, 01, 01)))
                                    Log.WriteProgress("(Debug)ComputerTask : SyncComputersMDT : [ComputerSettings] last updated timestamp is not available. Update will be processed.");
                            }
                            _mdtupdate = true;
                            _mdtDbLastUpdated = mdtDateTime;
                        }
                        else
                        {
                            _mdtupdate = false;
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersMDT : [ComputerSettings] last updated timestamp: " + mdtDateTime + " is less than recorded update timestamp: " + _mdtDbLastUpdated + ". Cycle will be skipped.");
                        }
                    }

                }
                else
                {
                    Log.WriteProgress("ComputerTask : SyncComputersMDT : SQL permission 'VIEW SERVER STATE' has not been granted to caller, cannot retrieve LastUpdate timestamp on table 'ComputerSettings'. Doing update anyway.");
                    _mdtupdate = true;
                }

                // CacheService.forceUpdate runs the pass even when the timestamp check decided to
                // skip.
                if (_mdtupdate || CacheService.forceUpdate)
                {
                    if (CacheService.forceUpdate) Log.WriteProgress("ComputerTask : A request for forcing updates on all MDT computer data found.");
                    Log.WriteProgress("ComputerTask : SyncComputersMDT : Getting list of computers from Web Portal.");
                    // The portal table is read after SyncComputersSCCM, so records that pass
                    // inserted this run are matched here by name rather than inserted a second
                    // time.
                    DataTable portalComputers = Core.Query.GetComputers();

                    Log.WriteProgress("ComputerTask : SyncComputersMDT : Found " + portalComputers.Rows.Count + " computers in Web Portal.");
                    Log.WriteProgress("ComputerTask : SyncComputersMDT : Getting list of computers from MDT.");

                    // Both MDT tables are loaded once and searched in memory for each computer.
                    DataTable mdtComputers = MDT.Query.GetAllComputers();
                    DataTable mdtSettings = MDT.Query.GetComputerSettings();

                    Log.WriteProgress("ComputerTask : SyncComputersMDT : Found " + mdtComputers.Rows.Count + " computers in MDT.");
                    Log.WriteProgress("ComputerTask : SyncComputersMDT : Note. Existing computers are always updating their MDT info to database");
                    // The MDT loop has no cancellation check, so once started it processes every
                    // MDT computer.
                    foreach (DataRow tmpMDTComputer in mdtComputers.Rows)
                    {
                        //If computer exists, update computer else create it
                        DataRow[] computersFound = portalComputers.Select("name = '" + tmpMDTComputer["Description"].ToString().Replace("'", "''") + "'");
                        if (computersFound.Count() > 0)
                        {
                            try
                            {
                                // The update is keyed on Name, so every portal record with this
                                // name receives the same MDT data. int.Parse throws on a
                                // non-numeric MDT ID, which the catch below logs before the loop
                                // moves on.
                                var updateQuery = new UpdateQueryBuilder();
                                updateQuery.Table = "[" + ComputerItem.TableName + "]";
                                // The Number column comes from the trailing digits of the MDT
                                // Description, using the same extraction as the ConfigMgr pass.
                                updateQuery.SetField(ComputerItem.Field.Number.ToString(), GetComputerNumber(tmpMDTComputer["Description"].ToString()));
                                updateQuery.SetField(ComputerItem.Field.MdtID.ToString(), int.Parse(tmpMDTComputer["ID"].ToString()));
                                updateQuery.SetField(ComputerItem.Field.MDTMacAddress.ToString(), tmpMDTComputer["MacAddress"].ToString());
                                updateQuery.SetField(ComputerItem.Field.MDTSMBIOSGUID.ToString(), tmpMDTComputer["UUID"].ToString());
                                // The OU comes from the first settings row whose ComputerName or
                                // OSDComputerName equals the Description; when no row matches, the
                                // MDTOU column is left as it was. The query is evaluated twice,
                                // once for Any and once for FirstOrDefault.
                                if ((from x in mdtSettings.AsEnumerable() where x.Field<string>("ComputerName") == tmpMDTComputer["Description"].ToString() || x.Field<string>("OSDComputerName") == tmpMDTComputer["Description"].ToString() select x).Any())
                                {
                                    // Check for setting or OSDSetting
                                    updateQuery.SetField(ComputerItem.Field.MDTOU.ToString(), (from x in mdtSettings.AsEnumerable() where x.Field<string>("ComputerName") == tmpMDTComputer["Description"].ToString() || x.Field<string>("OSDComputerName") == tmpMDTComputer["Description"].ToString() select x).FirstOrDefault()["MachineObjectOU"].ToString());
                                }
                                updateQuery.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(ComputerItem.Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EQUALS, tmpMDTComputer["Description"].ToString()));
                                SqlHelper.ExecuteNonQuery(updateQuery.BuildQuery());

                            }
                            catch (Exception ex)
                            {
                                Log.WriteError(ex, "ComputerTask : SyncComputersMDT : Error in 'Computers.SyncComputersMDT.Update");
                            }
                        }
                        else
                        {
                            try
                            {
                                //There is no computer match, creating a new one
                                Log.WriteProgress("ComputerTask : SyncComputersMDT : MDT computer record' " + tmpMDTComputer["Description"].ToString() + "' is new to the Web Portal database.");
                                // A new record gets only the name, the number and the MDT fields,
                                // with Active false; it has no ResourceID until a ConfigMgr record
                                // updates it.
                                var insertQuery = new InsertQueryBuilder();
                                insertQuery.Table = "[" + ComputerItem.TableName + "]";
                                insertQuery.SetField(ComputerItem.Field.Name.ToString(), tmpMDTComputer["Description"].ToString());
                                insertQuery.SetField(ComputerItem.Field.Number.ToString(), GetComputerNumber(tmpMDTComputer["Description"].ToString()));
                                insertQuery.SetField(ComputerItem.Field.MdtID.ToString(), int.Parse(tmpMDTComputer["ID"].ToString()));
                                insertQuery.SetField(ComputerItem.Field.MDTMacAddress.ToString(), tmpMDTComputer["MacAddress"].ToString());
                                insertQuery.SetField(ComputerItem.Field.MDTSMBIOSGUID.ToString(), tmpMDTComputer["UUID"].ToString());
                                if ((from x in mdtSettings.AsEnumerable() where x.Field<string>("ComputerName") == tmpMDTComputer["Description"].ToString() || x.Field<string>("OSDComputerName") == tmpMDTComputer["Description"].ToString() select x).Any())
                                {
                                    // Check for setting or OSDSetting
                                    insertQuery.SetField(ComputerItem.Field.MDTOU.ToString(), (from x in mdtSettings.AsEnumerable() where x.Field<string>("ComputerName") == tmpMDTComputer["Description"].ToString() || x.Field<string>("OSDComputerName") == tmpMDTComputer["Description"].ToString() select x).FirstOrDefault()["MachineObjectOU"].ToString());
                                }
                                // Active is forced to false for MDT-only inserts, so such records
                                // never satisfy the Active rule in SetState.
                                insertQuery.SetField(ComputerItem.Field.Active.ToString(), false);
                                SqlHelper.ExecuteNonQuery(insertQuery.BuildQuery());
                            }
                            catch (Exception ex)
                            {
                                Log.WriteError(ex, "ComputerTask : SyncComputersMDT : Error in 'Computers.SyncComputersMDT.Insert");
                            }
                        }

                    }
                }
                else
                    Log.WriteProgress("ComputerTask : SyncComputersMDT : Computer table in MDT has not being udated since last task run, skipping.");

            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "ComputerTask : SyncComputersMDT : Error in 'Computers.SyncComputersMDT");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Main ConfigMgr pass. It reads MDT computers (if enabled), the portal table and all
        /// ConfigMgr computers. For each ConfigMgr row whose ItemKey matches a portal ResourceID,
        /// it rewrites the portal record when something changed; otherwise it inserts the row
        /// unless a record with that resource ID already exists. Each row handled without error is
        /// recorded as seen, and each written row is queued for the BIOS GUID merge. Like the MDT
        /// pass, it is skipped when System_DISC is not newer than the last accepted time.
        /// </summary>
        public static bool SyncComputersSCCM()
        {
            _isCancelled = false;

            // Names the field or check in progress, so an error log can say where a row failed; it
            // keeps the last value set and is not reset between rows.
            string step = string.Empty;

            try
            {
                //Get the list of all the computers from the database   
                Log.WriteProgress("ComputerTask : SyncComputersSCCM : Preparing to get list of computers from ConfigMgr to the Web Portal database.");

                if (GarneRel.ConfigMgr.Query.HasViewStatePermission())
                {
                    //Get the last table update time stamp in CONFIGMGR
                    if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Getting last table update time stamp on table [System_DISC]");
                    DateTime cmDateTime = GarneRel.ConfigMgr.Query.GetLastTableUpdate("System_DISC");

                    // Same special-date handling as in SyncComputersMDT: a System_DISC time of
                    // 1970-01-01 forces the pass and stores the local current time as the
                    // baseline.
                    if ((cmDateTime == new DateTime(1970, 01, 01)) || (_configMgrDbLastUpdated == new DateTime(1970, 01, 01)))
                    {
                        // If either of the two update timestamps are unavailable - then skip and consider the database to be updated
                        if (cmDateTime == new DateTime(1970, 01, 01))
                        {
                            Log.WriteProgress("ComputerTask : SyncComputersSCCM : Unable to retrieve LastUpdate timestamp on table 'System_DISC'. Doing update anyway.");
                            _cmupdate = true;
                            _configMgrDbLastUpdated = DateTime.Now;
                        }
                        else if (cmDateTime == new DateTime(2010, 01, 01))
                        {
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Table [System_DISC] last updated is null, signal full scan.");
                            _cmupdate = true;
                        }
                        else
                        {
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Table [System_DISC] last updated " + cmDateTime);
                        }
                        if (_configMgrDbLastUpdated == new DateTime(1970, 01, 01))
                            _cmupdate = true;
                    }
                    else
                    {
                        // Example: on the first run the baseline is MinValue, so a System_DISC
                        // time of 08:00 runs the pass and becomes the baseline; 08:00 again on the
                        // next cycle skips it, and 08:30 runs it.
                        if ((cmDateTime > _configMgrDbLastUpdated) || (cmDateTime.Equals(new DateTime(1970, 01, 01))))
                        {
                            if (_debug)
                            {
                                if (cmDateTime > _configMgrDbLastUpdated)
                                    Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : [System_DISC] last updated timestamp: " + cmDateTime + " is greater than recorded update timestamp: " + _configMgrDbLastUpdated + ". Update will be processed.");
                                else if (cmDateTime.Equals(new DateTime(1970, 01, 01)))
                                    Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : [System_DISC] last updated timestamp is not available. Update will be processed.");
                            }
                            _cmupdate = true;
                            _configMgrDbLastUpdated = cmDateTime;
                        }
                        else
                        {
                            _cmupdate = false;
                            if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : [System_DISC] last updated timestamp: " + cmDateTime + " is less than recorded update timestamp: " + _configMgrDbLastUpdated + ". Cycle will be skipped.");
                        }
                    }

                }
                else
                {
                    Log.WriteProgress("ComputerTask : SyncComputersSCCM : SQL permission 'VIEW SERVER STATE' has not been granted to caller, cannot retrieve LastUpdate timestamp on table 'System_DISC'. Doing update anyway.");
                    _cmupdate = true;
                }

                // forceUpdate runs the full pass and also makes every matched record rewrite
                // below, whatever the change checks say.
                if (_cmupdate || CacheService.forceUpdate)
                {
                    if (CacheService.forceUpdate) Log.WriteProgress("ComputerTask : A request for forcing updates on all computer data found.");

                    // Stays an empty table when MDT is disabled; the MDT match below is only
                    // attempted with MDT enabled, so the match array stays empty.
                    DataTable mdtComputers = new DataTable();

                    if (Core.Settings.MDT_Enabled)
                    {
                        //Get all mdt computer records first
                        mdtComputers = MDT.Query.GetAllComputers();
                        Log.WriteProgress("ComputerTask : SyncComputersSCCM : Got " + mdtComputers.Rows.Count + " computers from MDT.");
                    }

                    // Read before the ConfigMgr rows are processed, so records inserted during
                    // this loop are not in this table or in the lookup built from it.
                    DataTable portalComputers = Core.Query.GetComputers();
                    Log.WriteProgress("ComputerTask : SyncComputersSCCM : Got " + portalComputers.Rows.Count + " computers from the Web Portal.");
                    // A lazy view over the same portal rows, scanned linearly on each
                    // FirstOrDefault call for a matched computer.
                    EnumerableRowCollection<DataRow> computerDbResult = portalComputers.AsEnumerable();
                    DataTable configMgrComputers = GarneRel.ConfigMgr.Query.GetAllComputers();
                    Log.WriteProgress("ComputerTask : SyncComputersSCCM : Got " + configMgrComputers.Rows.Count + " computers from ConfigMgr.");

                    // ResourceID mapped to stored rowversion for each portal computer; the first
                    // row per ResourceID is kept, and rows with an empty ResourceID are left out,
                    // so they never match an ItemKey.
                    Dictionary<string, long> portalComputerList = new Dictionary<string, long>();

                    string computerName = string.Empty;
                    // A failure here stops filling the dictionary but not the pass. Computers not
                    // yet added fall through to the insert branch, where the direct resource ID
                    // lookup finds them and skips them instead of inserting them twice.
                    try
                    {
                        foreach (DataRow dr in portalComputers.Rows)
                        {
                            computerName = dr["Name"].ToString();

                            string resourceId = dr["ResourceID"].ToString();
                            if (resourceId != string.Empty)
                            {
                                if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Rowversion for computer '" + computerName + "' (" + resourceId + ") is " + dr["rowversion"].ToString());
                                long resourceIdRowversion = 0;
                                // An unparsable rowversion counts as 0, which differs from any
                                // non-zero ConfigMgr rowversion and so triggers an update.
                                long.TryParse(dr["rowversion"].ToString(), out resourceIdRowversion);

                                long existingRowverion = 0;
                                if (!portalComputerList.TryGetValue(resourceId, out existingRowverion))
                                {
                                    if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Adding computer '" + computerName + "'  (" + resourceId + ")  to portalComputerList.");
                                    portalComputerList.Add(resourceId, resourceIdRowversion);
                                }
                                else
                                {
                                    if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : computer '" + computerName + "'  (" + resourceId + ")  is already present in the portalComputerList.");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteError(ex, "ComputerTask : SyncComputersSCCM : Error in 'Computers.SyncComputersSCCM': Error adding computers to Name|rowversion dictionary (" + computerName + ").");
                    }

                    Log.WriteProgress("ComputerTask : SyncComputersSCCM : Looping through computers from ConfigMgr and check their existence in the Web Portal.");

                    // Each row has its own try/catch further in, so one bad ConfigMgr row is
                    // logged with its step and the loop continues.
                    foreach (DataRow configMgrComputer in configMgrComputers.Rows)
                    {
                        //if user cancles exit the loop
                        if (_isCancelled)
                            return false;

                        try
                        {
                            DataRow[] results = new DataRow[0];
                            {
                                if (Core.Settings.MDT_Enabled)
                                {
                                    // Check if this computer is present
                                    results = mdtComputers.Select("Description = '" + configMgrComputer["name0"].ToString().Replace("'", "''") + "'");
                                }

                                // Try getting the row version number in a persisten way
                                long configMgrRowversion = 0;
                                // formattedRowversion is read as text; a missing or non-numeric
                                // value becomes 0.
                                long.TryParse(configMgrComputer["formattedRowversion"].ToString(), out configMgrRowversion);

                                // Try to retrieve the rowversion to see whether there is updates
                                if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Looking up ConfigMgr computer present record in the list 'portalComputerList'. " + configMgrComputer["Name0"].ToString() + " (" + configMgrComputer["ItemKey"].ToString() + ")");

                                long existingRowverion = 0;
                                // A hit means the portal already holds this resource ID, so the
                                // record is updated in place; a miss goes to the insert branch.
                                if (portalComputerList.TryGetValue(configMgrComputer["ItemKey"].ToString(), out existingRowverion))
                                {
                                    step = "rowversionChanged";
                                    // Any difference, not only an increase, counts as a change.
                                    bool rowversionChanged = configMgrRowversion != existingRowverion;
                                    //Check for the configuration drift
                                    step = "currentDatabaseRowEntry";
                                    // Looked up by a ResourceID equal to the ItemKey; a row exists
                                    // because the dictionary hit came from the same portal rows.
                                    DataRow currentDatabaseRowEntry = computerDbResult.FirstOrDefault(x => x.Field<string>("ResourceID") == configMgrComputer["ItemKey"].ToString());
                                    step = "healthStateChanged";
                                    // A DataRow indexer returns DBNull.Value rather than null, so
                                    // the != null test holds for any present column and the first
                                    // half reduces to a null portal value. The second half
                                    // compares ConfigMgr's non-success flag with the stored bool.
                                    // ConfigMgr 'Success' with stored False gives false == false,
                                    // a change; 'Success' with stored True gives false == true, no
                                    // change. A stored null satisfies the first half before
                                    // bool.Parse is reached.
                                    bool healthStateChanged = (configMgrComputer["ClientHealthy"] != null && currentDatabaseRowEntry.IsNull("ClientHealthy")) || (!configMgrComputer["ClientHealthy"].ToString().Equals("success", StringComparison.InvariantCultureIgnoreCase) == bool.Parse(currentDatabaseRowEntry["ClientHealthy"].ToString()));
                                    if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : ConfigMgr HealthState is" + (healthStateChanged ? "" : "not") + " different from the portal.");

                                    step = "osChanged";
                                    // Operating system names are compared ignoring case, and a
                                    // null portal value always counts as a change.
                                    bool osChanged = (configMgrComputer["OperatingSystem"] != null && currentDatabaseRowEntry.IsNull("OperatingSystem")) || (!configMgrComputer["OperatingSystem"].ToString().Equals(currentDatabaseRowEntry["OperatingSystem"].ToString(), StringComparison.OrdinalIgnoreCase));
                                    step = "isNewlyCreated";
                                    DateTime creationDate;
                                    bool newlyCreated = false;
                                    // A creation date within the last 24 hours, compared with UTC
                                    // now, forces an update on every cycle of that day. Example:
                                    // created at 09:00 with now at 20:00 the same day, 09:00 plus
                                    // 24 hours is still later, so the computer is newly created.
                                    if (DateTime.TryParse(configMgrComputer["Creation_Date0"].ToString(), out creationDate))
                                        newlyCreated = creationDate.AddHours(24) > DateTime.UtcNow;
                                    if (rowversionChanged || healthStateChanged || osChanged || newlyCreated || CacheService.forceUpdate)
                                    {
                                        if (rowversionChanged) Log.WriteProgress("ComputerTask : SyncComputersSCCM : ConfigMgr rowversion is different from the portal. Requesting update for '" + configMgrComputer["Name0"] + "'.");
                                        if (healthStateChanged) Log.WriteProgress("ComputerTask : SyncComputersSCCM : ConfigMgr ClientHealthy is different from the portal. Requesting update for '" + configMgrComputer["Name0"] + "'.");
                                        if (osChanged) Log.WriteProgress("ComputerTask : SyncComputersSCCM : ConfigMgr OperatingSystem is different from the portal. Requesting update for '" + configMgrComputer["Name0"] + "'.");
                                        if (newlyCreated) Log.WriteProgress("ComputerTask : SyncComputersSCCM : The computer '" + configMgrComputer["Name0"] + "' is created within the last day (" + DateTime.Parse(configMgrComputer["Creation_Date0"].ToString()) + "). Requesting update.");
                                        if (CacheService.forceUpdate) Log.WriteProgress("ComputerTask : SyncComputersSCCM : Forcing update is true.  Requesting update for '" + configMgrComputer["Name0"] + "'.");

                                        // Collects the name, ItemKey and BIOS GUID alongside the
                                        // query, so MergeBIOSGUIDs can work later without
                                        // re-reading ConfigMgr.
                                        CMComputerSMBIOSItem smbiosItem = new CMComputerSMBIOSItem();
                                        var updateQ = new UpdateQueryBuilder();
                                        updateQ.Table = "[" + ComputerItem.TableName + "]";
                                        step = "Name0";
                                        // As with the health check, these != null tests pass for
                                        // any present column, so a database null is written as an
                                        // empty string through ToString.
                                        if (configMgrComputer["Name0"] != null)
                                        {
                                            updateQ.SetField(ComputerItem.Field.Name.ToString(), configMgrComputer["Name0"].ToString());
                                            smbiosItem.Name = configMgrComputer["Name0"].ToString();
                                        }
                                        step = "ItemKey";
                                        if (configMgrComputer["ItemKey"] != null)
                                        {
                                            updateQ.SetField(ComputerItem.Field.ResourceID.ToString(), configMgrComputer["ItemKey"].ToString());
                                            smbiosItem.ResourceID = configMgrComputer["ItemKey"].ToString();
                                        }
                                        step = "MAC_Addresses";
                                        if (configMgrComputer["MAC_Addresses"] != null)
                                            updateQ.SetField(ComputerItem.Field.MACAddress.ToString(), configMgrComputer["MAC_Addresses"].ToString());
                                        step = "Resource_Domain_OR_Workgr0";
                                        if (configMgrComputer["Resource_Domain_OR_Workgr0"] != null)
                                            updateQ.SetField(ComputerItem.Field.Domain.ToString(), configMgrComputer["Resource_Domain_OR_Workgr0"].ToString());
                                        step = "Sitecode";
                                        if (configMgrComputer["Sitecode"] != null)
                                            updateQ.SetField(ComputerItem.Field.SiteCode.ToString(), configMgrComputer["Sitecode"].ToString());
                                        step = "OperatingSystem";
                                        if (configMgrComputer["OperatingSystem"] != null)
                                            updateQ.SetField(ComputerItem.Field.OperatingSystem.ToString(), configMgrComputer["OperatingSystem"].ToString());
                                        step = "SMBIOS_GUID0";
                                        if (configMgrComputer["SMBIOS_GUID0"] != null)
                                        {
                                            updateQ.SetField(ComputerItem.Field.SMBIOSGUID.ToString(), configMgrComputer["SMBIOS_GUID0"].ToString());
                                            smbiosItem.SMBIOSGUID = configMgrComputer["SMBIOS_GUID0"].ToString();
                                        }
                                        step = "User_Name0";
                                        if (configMgrComputer["User_Name0"] != null)
                                            updateQ.SetField(ComputerItem.Field.UserName.ToString(), configMgrComputer["User_Name0"].ToString());
                                        // These three columns are read only when GlobalSettings
                                        // reports ConfigMgr 2012 or later; otherwise those portal
                                        // fields are left untouched.
                                        if (GlobalSettings.IsConfigMgr2012Plus())
                                        {
                                            step = "Virtual_Machine_Host_Name0";
                                            if (configMgrComputer["Virtual_Machine_Host_Name0"] != null)
                                            {
                                                string vmhost = configMgrComputer["Virtual_Machine_Host_Name0"].ToString();
                                                updateQ.SetField(ComputerItem.Field.VirtualMachineHostName.ToString(), vmhost);
                                                // A non-empty host name marks the record as a
                                                // virtual machine; an empty host clears the flag.
                                                updateQ.SetField(ComputerItem.Field.IsVirtualMachine.ToString(), (vmhost != string.Empty));
                                            }
                                            step = "WTGUniqueKey";
                                            if (configMgrComputer["WTGUniqueKey"] != null)
                                                updateQ.SetField(ComputerItem.Field.WTGUniqueKey.ToString(), configMgrComputer["WTGUniqueKey"].ToString());
                                            step = "Last_Logon_Timestamp0";
                                            if (configMgrComputer["Last_Logon_Timestamp0"] != null)
                                            {
                                                DateTime lastLogonTimestamp;
                                                // A date is written only when it parses; an
                                                // unparsable value leaves the column unchanged. The
                                                // raw string, not the parsed DateTime, is passed to
                                                // the converter.
                                                if (DateTime.TryParse(configMgrComputer["Last_Logon_Timestamp0"].ToString(), out lastLogonTimestamp))
                                                    updateQ.SetField(ComputerItem.Field.LastLogonTime.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["Last_Logon_Timestamp0"].ToString(), true, null));
                                            }
                                        }
                                        step = "Client_Type0";
                                        if (configMgrComputer["Client_Type0"] != null)
                                            updateQ.SetField(ComputerItem.Field.ClientType.ToString(), configMgrComputer["Client_Type0"].ToString());
                                        step = "Creation_Date0";
                                        if (configMgrComputer["Creation_Date0"] != null)
                                        {
                                            DateTime cmDateTime;
                                            if (DateTime.TryParse(configMgrComputer["Creation_Date0"].ToString(), out cmDateTime))
                                                updateQ.SetField(ComputerItem.Field.CMCreationDate.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["Creation_Date0"].ToString(), true, null));
                                        }
                                        step = "Decommissioned0";
                                        // The decommissioned value is stored as text; SetState
                                        // later compares it as 1 or 0.
                                        if (configMgrComputer["Decommissioned0"] != null)
                                            updateQ.SetField(ComputerItem.Field.CMDecommissioned.ToString(), configMgrComputer["Decommissioned0"].ToString());
                                        step = "SMS_Unique_Identifier0";
                                        if (configMgrComputer["SMS_Unique_Identifier0"] != null)
                                            updateQ.SetField(ComputerItem.Field.CMUniqueIdentifier.ToString(), configMgrComputer["SMS_Unique_Identifier0"].ToString());
                                        step = "Obsolete0";
                                        // Only the exact text '1' counts as true; empty, '0' or
                                        // any other text gives false.
                                        if (configMgrComputer["Obsolete0"] != null)
                                            updateQ.SetField(ComputerItem.Field.Obsolete.ToString(), string.IsNullOrEmpty(configMgrComputer["Obsolete0"].ToString()) ? false : (configMgrComputer["Obsolete0"].ToString() == "1" ? true : false));
                                        step = "rowversion";
                                        // The stored rowversion becomes the value just compared,
                                        // so the next cycle sees no change unless ConfigMgr moves
                                        // it again.
                                        updateQ.SetField(ComputerItem.Field.RowVersion.ToString(), configMgrRowversion);
                                        step = "Netbios_Name0";
                                        if (configMgrComputer["Netbios_Name0"] != null)
                                            updateQ.SetField(ComputerItem.Field.Number.ToString(), GetComputerNumber(configMgrComputer["Netbios_Name0"].ToString()));
                                        step = "Active0";
                                        // Active is false when the value is null or empty, and
                                        // true only for '1'.
                                        if (configMgrComputer["Active0"] != null)
                                            updateQ.SetField(ComputerItem.Field.Active.ToString(), string.IsNullOrEmpty(configMgrComputer["Active0"].ToString()) ? false : (configMgrComputer["Active0"].ToString() == "1" ? true : false));
                                        else
                                            updateQ.SetField(ComputerItem.Field.Active.ToString(), false);
                                        step = "Client0";
                                        if (configMgrComputer["Client0"] != null)
                                            updateQ.SetField(ComputerItem.Field.Client.ToString(), string.IsNullOrEmpty(configMgrComputer["Client0"].ToString()) ? false : (configMgrComputer["Client0"].ToString() == "1" ? true : false));
                                        // Every written record is marked present in ConfigMgr,
                                        // which undoes an earlier flag set by
                                        // MarkUnpresentCMComputers.
                                        updateQ.SetField(ComputerItem.Field.CMPresent.ToString(), true);
                                        step = "ClientHealthy";
                                        // Empty health text is stored as a database null, which
                                        // the next cycle's health check treats as a change, so
                                        // such a record is rewritten on every cycle. Any other
                                        // text stores true only for 'success' in any letter case.
                                        if (!string.IsNullOrEmpty(configMgrComputer["ClientHealthy"].ToString()))
                                            updateQ.SetField(ComputerItem.Field.ClientHealthy.ToString(), !string.IsNullOrEmpty(configMgrComputer["ClientHealthy"].ToString()) && configMgrComputer["ClientHealthy"].ToString().Equals("success", StringComparison.InvariantCultureIgnoreCase));
                                        else
                                            updateQ.SetField(ComputerItem.Field.ClientHealthy.ToString(), DBNull.Value);
                                        step = "LastPolicyUpdate";
                                        if (configMgrComputer["LastPolicyUpdate"] != null)
                                        {
                                            DateTime lastPolicyUpdate;
                                            if (DateTime.TryParse(configMgrComputer["LastPolicyUpdate"].ToString(), out lastPolicyUpdate))
                                                updateQ.SetField(ComputerItem.Field.LastPolicyUpdate.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["LastPolicyUpdate"].ToString(), true, null));
                                        }
                                        step = "LastDiscoveryUpdate";
                                        if (configMgrComputer["LastDiscoveryUpdate"] != null)
                                        {
                                            DateTime lastDiscoveryUpdate;
                                            if (DateTime.TryParse(configMgrComputer["LastDiscoveryUpdate"].ToString(), out lastDiscoveryUpdate))
                                                updateQ.SetField(ComputerItem.Field.LastDiscoveryUpdate.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["LastDiscoveryUpdate"].ToString(), true, null));
                                        }
                                        step = "Distinguished_Name0";
                                        if (configMgrComputer["Distinguished_Name0"] != null)
                                            updateQ.SetField(ComputerItem.Field.DistinguishedName.ToString(), configMgrComputer["Distinguished_Name0"].ToString());
                                        step = "PrimaryUser";
                                        try
                                        {
                                            // Only the first active user relation is stored; if
                                            // the call throws, PrimaryUser is not set in this
                                            // statement.
                                            string primaryUsers = GetPrimaryUsers(smbiosItem.ResourceID);
                                            updateQ.SetField(ComputerItem.Field.PrimaryUser.ToString(), primaryUsers);
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.WriteError(ex, "ComputerTask : SyncComputersSCCM : Error updating primary user list.");
                                        }
                                        if (Core.Settings.MDT_Enabled)
                                        {
                                            step = "MdtId";
                                            try
                                            {
                                                // The MDT ID is set only when a matching MDT
                                                // computer was found; with no match the existing
                                                // MdtID stays as it was.
                                                if (results != null && results.Length > 0)
                                                {
                                                    updateQ.SetField(ComputerItem.Field.MdtID.ToString(), int.Parse(results[0]["ID"].ToString()));
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.WriteError(ex, "ComputerTask : SyncComputersSCCM : Error updating MDT id.");
                                            }
                                        }
                                        // Updates are keyed on ResourceID, so every portal row
                                        // sharing this ItemKey is rewritten together.
                                        updateQ.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(ComputerItem.Field.ResourceID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.EQUALS, configMgrComputer["ItemKey"].ToString()));

                                        if (_debug) Log.WriteProgress("ComputerTask : SQL : " + updateQ.BuildQuery());
                                        SqlHelper.ExecuteNonQuery(updateQ.BuildQuery());

                                        // Queued only after the write succeeded, since an
                                        // exception in the statement skips this line.
                                        AddNewOrUpdatedComputer(configMgrComputer["ItemKey"].ToString(), smbiosItem);
                                    }
                                    else
                                    {
                                        if (_debug) Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : ConfigMgr and Web Portal rowversion are equal, nothing to update. Skipping computer.");
                                    }
                                }
                                else
                                {
                                    // The ItemKey is not in the portal rowversion map, so the
                                    // portal is queried directly by numeric resource ID before
                                    // inserting; this catches records the map missed. A
                                    // non-numeric ItemKey skips that check and is always inserted.
                                    int resourceId = 0;
                                    ComputerItem checkWebPortal = null;
                                    if (int.TryParse(configMgrComputer["ItemKey"].ToString(), out resourceId))
                                    {
                                        checkWebPortal = GarneRel.Core.DAL.Computer.GetFromResourceId(resourceId);
                                    }

                                    if (checkWebPortal == null)
                                    {
                                        //Computer record not present in portal: add it
                                        Log.WriteProgress("ComputerTask : SyncComputersSCCM : ConfigMgr computer record' " + configMgrComputer["Name0"].ToString() + "' is new to the Web Portal database, inserting.");

                                        CMComputerSMBIOSItem smbiosItem = new CMComputerSMBIOSItem();
                                        // The insert fills the same columns as the update branch,
                                        // under the same rules, including Name and ResourceID.
                                        var insertQuery = new InsertQueryBuilder();
                                        insertQuery.Table = "[" + ComputerItem.TableName + "]";
                                        step = "Name0";
                                        if (configMgrComputer["Name0"] != null)
                                        {
                                            insertQuery.SetField(ComputerItem.Field.Name.ToString(), configMgrComputer["Name0"].ToString());
                                            smbiosItem.Name = configMgrComputer["Name0"].ToString();
                                        }
                                        step = "ItemKey";
                                        if (configMgrComputer["ItemKey"] != null)
                                        {
                                            insertQuery.SetField(ComputerItem.Field.ResourceID.ToString(), configMgrComputer["ItemKey"].ToString());
                                            smbiosItem.ResourceID = configMgrComputer["ItemKey"].ToString();
                                        }
                                        step = "MAC_Addresses";
                                        if (configMgrComputer["MAC_Addresses"] != null)
                                            insertQuery.SetField(ComputerItem.Field.MACAddress.ToString(), configMgrComputer["MAC_Addresses"].ToString());
                                        step = "Resource_Domain_OR_Workgr0";
                                        if (configMgrComputer["Resource_Domain_OR_Workgr0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.Domain.ToString(), configMgrComputer["Resource_Domain_OR_Workgr0"].ToString());
                                        step = "Sitecode";
                                        if (configMgrComputer["Sitecode"] != null)
                                            insertQuery.SetField(ComputerItem.Field.SiteCode.ToString(), configMgrComputer["Sitecode"].ToString());
                                        step = "OperatingSystem";
                                        if (configMgrComputer["OperatingSystem"] != null)
                                            insertQuery.SetField(ComputerItem.Field.OperatingSystem.ToString(), configMgrComputer["OperatingSystem"].ToString());
                                        step = "SMBIOS_GUID0";
                                        if (configMgrComputer["SMBIOS_GUID0"] != null)
                                        {
                                            insertQuery.SetField(ComputerItem.Field.SMBIOSGUID.ToString(), configMgrComputer["SMBIOS_GUID0"].ToString());
                                            smbiosItem.SMBIOSGUID = configMgrComputer["SMBIOS_GUID0"].ToString();
                                        }
                                        step = "User_Name0";
                                        if (configMgrComputer["User_Name0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.UserName.ToString(), configMgrComputer["User_Name0"].ToString());
                                        if (GlobalSettings.IsConfigMgr2012Plus())
                                        {

                                            step = "Virtual_Machine_Host_Name0";
                                            if (configMgrComputer["Virtual_Machine_Host_Name0"] != null)
                                            {
                                                string vmhost = configMgrComputer["Virtual_Machine_Host_Name0"].ToString();
                                                insertQuery.SetField(ComputerItem.Field.VirtualMachineHostName.ToString(), vmhost);
                                                insertQuery.SetField(ComputerItem.Field.IsVirtualMachine.ToString(), (vmhost != string.Empty));
                                            }
                                            step = "WTGUniqueKey";
                                            if (configMgrComputer["WTGUniqueKey"] != null)
                                                insertQuery.SetField(ComputerItem.Field.WTGUniqueKey.ToString(), configMgrComputer["WTGUniqueKey"].ToString());
                                            step = "Last_Logon_Timestamp0";
                                            if (configMgrComputer["Last_Logon_Timestamp0"] != null)
                                            {
                                                DateTime lastLogonTimestamp;
                                                if (DateTime.TryParse(configMgrComputer["Last_Logon_Timestamp0"].ToString(), out lastLogonTimestamp))
                                                    insertQuery.SetField(ComputerItem.Field.LastLogonTime.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["Last_Logon_Timestamp0"].ToString(), true, null));
                                            }
                                        }
                                        step = "Client_Type0";
                                        if (configMgrComputer["Client_Type0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.ClientType.ToString(), configMgrComputer["Client_Type0"].ToString());
                                        step = "Creation_Date0";
                                        if (configMgrComputer["Creation_Date0"] != null)
                                        {
                                            DateTime cmDateTime;
                                            if (DateTime.TryParse(configMgrComputer["Creation_Date0"].ToString(), out cmDateTime))
                                                insertQuery.SetField(ComputerItem.Field.CMCreationDate.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["Creation_Date0"].ToString(), true, null));
                                        }
                                        step = "Decommissioned0";
                                        if (configMgrComputer["Decommissioned0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.CMDecommissioned.ToString(), configMgrComputer["Decommissioned0"].ToString());
                                        step = "SMS_Unique_Identifier0";
                                        if (configMgrComputer["SMS_Unique_Identifier0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.CMUniqueIdentifier.ToString(), configMgrComputer["SMS_Unique_Identifier0"].ToString());
                                        step = "Obsolete0";
                                        if (configMgrComputer["Obsolete0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.Obsolete.ToString(), string.IsNullOrEmpty(configMgrComputer["Obsolete0"].ToString()) ? false : (configMgrComputer["Obsolete0"].ToString() == "1" ? true : false));
                                        step = "rowversion";
                                        // A new record stores the ConfigMgr rowversion, so the
                                        // next cycle finds no rowversion change for it unless
                                        // ConfigMgr moves it.
                                        insertQuery.SetField(ComputerItem.Field.RowVersion.ToString(), configMgrRowversion);
                                        step = "Netbios_Name0";
                                        if (configMgrComputer["Netbios_Name0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.Number.ToString(), GetComputerNumber(configMgrComputer["Netbios_Name0"].ToString()));
                                        step = "Active0";
                                        // Same result as in the update branch: a null or empty
                                        // value gives false, and '1' gives true.
                                        if (configMgrComputer["Active0"] != null && configMgrComputer["Active0"].ToString() != string.Empty)
                                            insertQuery.SetField(ComputerItem.Field.Active.ToString(), string.IsNullOrEmpty(configMgrComputer["Active0"].ToString()) ? false : (configMgrComputer["Active0"].ToString() == "1" ? true : false));
                                        else
                                            insertQuery.SetField(ComputerItem.Field.Active.ToString(), false);
                                        step = "Client0";
                                        if (configMgrComputer["Client0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.Client.ToString(), string.IsNullOrEmpty(configMgrComputer["Client0"].ToString()) ? false : (configMgrComputer["Client0"].ToString() == "1" ? true : false));
                                        insertQuery.SetField(ComputerItem.Field.CMPresent.ToString(), true);
                                        step = "ClientHealthy";
                                        if (!string.IsNullOrEmpty(configMgrComputer["ClientHealthy"].ToString()))
                                            insertQuery.SetField(ComputerItem.Field.ClientHealthy.ToString(), !string.IsNullOrEmpty(configMgrComputer["ClientHealthy"].ToString()) && configMgrComputer["ClientHealthy"].ToString().Equals("success", StringComparison.InvariantCultureIgnoreCase));
                                        else
                                            insertQuery.SetField(ComputerItem.Field.ClientHealthy.ToString(), DBNull.Value);
                                        step = "LastPolicyUpdate";
                                        if (configMgrComputer["LastPolicyUpdate"] != null)
                                        {
                                            DateTime lastPolicyUpdate;
                                            if (DateTime.TryParse(configMgrComputer["LastPolicyUpdate"].ToString(), out lastPolicyUpdate))
                                                insertQuery.SetField(ComputerItem.Field.LastPolicyUpdate.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["LastPolicyUpdate"].ToString(), true, null));
                                        }
                                        step = "LastDiscoveryUpdate";
                                        if (configMgrComputer["LastDiscoveryUpdate"] != null)
                                        {
                                            DateTime lastDiscoveryUpdate;
                                            if (DateTime.TryParse(configMgrComputer["LastDiscoveryUpdate"].ToString(), out lastDiscoveryUpdate))
                                                insertQuery.SetField(ComputerItem.Field.LastDiscoveryUpdate.ToString(), Core.Utilities.DateTimeConverter.DatetimeStringToDatabaseString(configMgrComputer["LastDiscoveryUpdate"].ToString(), true, null));
                                        }
                                        step = "Distinguished_Name0";
                                        if (configMgrComputer["Distinguished_Name0"] != null)
                                            insertQuery.SetField(ComputerItem.Field.DistinguishedName.ToString(), configMgrComputer["Distinguished_Name0"].ToString());
                                        step = "PrimaryUser";
                                        try
                                        {
                                            string primaryUsers = GetPrimaryUsers(smbiosItem.ResourceID);
                                            insertQuery.SetField(ComputerItem.Field.PrimaryUser.ToString(), primaryUsers);
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.WriteError(ex, "ComputerTask : SyncComputersSCCM : Error setting primary user list.");
                                        }
                                        if (Core.Settings.MDT_Enabled)
                                        {
                                            step = "MdtId";
                                            try
                                            {
                                                if (results != null && results.Length > 0)
                                                {
                                                    insertQuery.SetField(ComputerItem.Field.MdtID.ToString(), int.Parse(results[0]["ID"].ToString()));
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.WriteError(ex, "ComputerTask : SyncComputersSCCM : Error setting MDT id.");
                                            }
                                        }

                                        if (_debug) Log.WriteProgress("ComputerTask : SQL : " + insertQuery.BuildQuery());
                                        SqlHelper.ExecuteNonQuery(insertQuery.BuildQuery());

                                        // Inserted computers join the merge list too, so a new
                                        // ConfigMgr record gets its BIOS GUID pushed to MDT in the
                                        // same run.
                                        AddNewOrUpdatedComputer(configMgrComputer["ItemKey"].ToString(), smbiosItem);
                                    }
                                    else
                                        Log.WriteProgress("Error : ConfigMgr computer record '" + configMgrComputer["Name0"].ToString() + "' (" + configMgrComputer["ItemKey"].ToString() + ") already exists in the Web Portal. Skipping.");
                                }
                                // Reached for every row handled without an exception, whether it
                                // was updated, skipped as unchanged, inserted or found already
                                // present; a row that throws is not recorded and is then treated
                                // as missing by MarkUnpresentCMComputers.
                                AddComputer(configMgrComputer["ItemKey"].ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            // The step value shows which field was being handled when the row
                            // failed.
                            Log.WriteError(ex, "ComputerTask : SyncComputersSCCM : Error while processing computers. (" + step + "). Continuing to next computer entry.");
                        }
                    }
                }
                else
                    Log.WriteProgress("ComputerTask : SyncComputersSCCM : Computer table in ConfigMgr has not being udated since last task run, skipping.");
            }
            catch (Exception ex)
            {
                // Reached only for errors outside the per-row handling, such as the timestamp
                // check or loading the tables.
                Log.WriteError(ex, "ComputerTask : SyncComputersSCCM : Error in 'Computers.SyncComputersSCCM' (" + step + ")");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first distinct user whose relation is active ('1'), or an empty string when
        /// there is none or the query fails; for example, active rows for userA, userA and userB
        /// give userA.
        /// </summary>
        private static string GetPrimaryUsers(string resourceID)
        {
            try
            {
                DataTable dt = GarneRel.ConfigMgr.Query.GetUserRelationsByResourceID(resourceID);
                List<string> primaryUsers = new List<string>();

                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["RelationActive"].ToString() == "1")
                    {
                        if (!primaryUsers.Contains(dr["UserName"].ToString()))
                            primaryUsers.Add(dr["UserName"].ToString());
                    }
                }
                return primaryUsers.Count > 0 ? primaryUsers[0] : string.Empty;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "ComputerTask : GetPrimaryUsers : Cannot get primary users for resourceID " + resourceID);
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns the trailing digits of a name into an int, reading right to left and stopping at
        /// the first non-digit. The loop stops before index 0, so 'PC042' gives '042', which is 42,
        /// and '12345' gives 2345. Runs of more than ten digits keep their last nine, a name
        /// without trailing digits gives -1, and a ten-digit run that overflows Int32 gives
        /// 2147483646. A null name throws inside the try, so 0 is returned.
        /// </summary>
        private static int GetComputerNumber(string computerName)
        {
            int compNumber = 0;

            try
            {
                StringBuilder sb = new StringBuilder();
                for (int i = computerName.Length - 1; i > 0; i--)
                {
                    // The codes 48 to 57 are the characters '0' to '9'.
                    if ((Convert.ToInt32(computerName[i]) >= 48) && (Convert.ToInt32(computerName[i]) <= 57))
                    {
                        sb.Insert(0, computerName[i]);
                    }
                    else
                    {
                        break;
                    }
                }

                // Make sure the number are less than 9 digits so we do not break an Int32
                if (sb.ToString().Length > 10) { string numToCheck = sb.ToString(); sb.Clear(); sb.Append(numToCheck.Substring(numToCheck.Length - 9)); }

                // Fallback in case the computer does not contain any numbers: This will ensure that only one such computer is inserted per database.
                if (sb.ToString() == string.Empty) sb.Append("-1");

                // Example: '9999999999' is ten digits, so it is not shortened, but it exceeds
                // Int32 and fails to parse, giving int.MaxValue - 1.
                if (!int.TryParse(sb.ToString(), out compNumber)) compNumber = int.MaxValue - 1;


            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "ComputerTask : Error in 'Computers.GetComputerNumber");
            }
            return compNumber;
        }

        /// <summary>
        /// Only sets the flag; SyncComputersSCCM sees it before its next ConfigMgr row. Both sync
        /// methods reset the flag at the start of their next call, so a cancel requested between
        /// runs has no effect.
        /// </summary>
        public static void CancelSyncComputers()
        {
            _isCancelled = true;
        }

        /// <summary>
        /// Returns `long` value of `rowversion`  from ConfigManager database.
        /// </summary>
        /// <param name="stringByte"></param>
        /// <returns>Returns long value</returns>
        private static long ConvertLongByte(object stringByte)
        {
            try
            {
                // The cast throws unless the object is a byte[]; BitConverter reads the first
                // eight bytes in the machine's byte order, and a shorter array throws. Either
                // failure is logged and 0 is returned.
                byte[] bytes = (byte[])stringByte;

                return (BitConverter.ToInt64(bytes, 0));
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "ComputerTask : Error in 'Computers.ConvertLongByte");
            }

            return 0;
        }

      

        /// <summary>
        /// Carries the three ConfigMgr values the BIOS GUID merge needs. Each property starts as an
        /// empty string, which MergeBIOSGUIDs checks in order to skip computers without a GUID.
        /// </summary>
        private class CMComputerSMBIOSItem
        {
            [Flags]
            public enum Field { Name, ResourceID, SMBIOSGUID }

            private string _Name = string.Empty;
            public string Name { get { return _Name; } set { _Name = value; } }

            private string _ResourceID = string.Empty;
            public string ResourceID { get { return _ResourceID; } set { _ResourceID = value; } }

            private string _SMBIOSGUID = string.Empty;
            public string SMBIOSGUID { get { return _SMBIOSGUID; } set { _SMBIOSGUID = value; } }
        }
    }
}
