/*
 * Manages Configuration Manager collections through the SMS provider's WQL connection. It creates,
 * moves, deletes and queries collections, adds and removes direct and query membership rules,
 * builds recurring schedule tokens, requests membership refreshes and starts client policy
 * downloads. Most public methods open their own Connection from the instance's server name, call
 * Connect, work on SMS_Collection or related instances, and dispose the connection in a finally
 * block, so no open connection is shared between calls. Many methods rethrow failures as a plain
 * Exception carrying the message, while the lookup methods swallow errors and return a default.
 * The "MemberList" methods keep one named query rule whose IN list of NetBIOS names is parsed into
 * a case-insensitive set, edited, rebuilt, validated and saved.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Linq;
using GarneRel.ConfigMgr;

namespace GarneRel.Core
{
    /// <summary>
    /// Each instance is bound to one server name, and every Connection its methods open is built
    /// from that name. Apart from that name, no state is kept between calls, so methods can be
    /// called in any order.
    /// </summary>
    public class Collection
    {
        /// <summary>
        /// The values match the integer CollectionType stored on SMS_Collection. GetCollectionType
        /// returns these raw numbers, and DeleteADGroupWQLQuery compares that result against User.
        /// </summary>
        public enum CollectionType
        {
            User =1,
            Device =2
        }

        /// <summary>
        /// These are RefreshType values written to SMS_Collection. CreateCollection attaches a
        /// refresh schedule only when refreshType equals PERIODIC_REFRESH, and AddADGroupWQLQuery
        /// falls back to PERIODIC_REFRESH when the value 6 is rejected.
        /// </summary>
        public const int MANUAL_REFRESH = 1;
        public const int PERIODIC_REFRESH = 2;
        public const string ROOTCOLLECTION = "COLLROOT";

        /// <summary>
        /// Set from Settings.ConfigMgr_Server when the parameterless constructor is used. Each
        /// method builds its Connection from this field, so changing it redirects every later call.
        /// </summary>
        private string servername = Settings.ConfigMgr_Server;

        // Constructor
        public Collection() { }
        
        // Constructor 
        public Collection(string serverName)
        {
            // Replaces the default from Settings, so every connection this instance opens targets
            // the given server.
            servername = serverName;
        }

        /// <summary>
        /// Escapes a value so it can be safely placed inside a quoted WQL string or object path.
        /// </summary>
        private static string EscapeWql(string value)
        {
            // A null value comes back unchanged. When it is concatenated into a query, nothing
            // appears between the quotes.
            if (value == null)
            {
                return value;
            }
            // Backslashes are doubled first, so the backslashes added before quotes are not
            // doubled again. For example, O'Brien becomes O\'Brien, and A\B becomes A\\B.
            return value.Replace(@"\", @"\\").Replace("'", @"\'").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Device-collection shortcut that passes the fixed limiting collection ID "SMS00001" and
        /// the object type Folder.SMS_Collection_Device to the full overload.
        /// </summary>
        public string CreateCollection(string newCollectionName, string newCollectionComment, bool ownedByThisSite, int refreshType, bool replicateToSubSites, string existingParentCollectionID)
        {
            return CreateCollection(newCollectionName, CollectionType.Device, newCollectionComment, ownedByThisSite, refreshType, replicateToSubSites, existingParentCollectionID,"SMS00001", Folder.SMS_Collection_Device);
        }
        /// <summary>
        /// Same as the shortcut above, except the caller chooses the limiting collection.
        /// </summary>
        public string CreateCollection(string newCollectionName, string newCollectionComment, bool ownedByThisSite, int refreshType, bool replicateToSubSites, string existingParentCollectionID, string limitingCollectionID)
        {
            return CreateCollection(newCollectionName, CollectionType.Device, newCollectionComment, ownedByThisSite, refreshType, replicateToSubSites, existingParentCollectionID, limitingCollectionID, Folder.SMS_Collection_Device);
        }

        /// <summary>
        /// Creates the SMS_Collection instance, saves it, reads it back to learn its generated
        /// CollectionID, and then moves it into the container whose numeric ID is given in
        /// existingParentCollectionID. Returns the new CollectionID. If the move fails, the
        /// collection has already been saved by Put, and it stays where the provider created it.
        /// </summary>
        public string CreateCollection(string newCollectionName, CollectionType collectionType, string newCollectionComment, bool ownedByThisSite, int refreshType, bool replicateToSubSites, string existingParentCollectionID, string limitingCollectionID, int objectType)
        {
            Connection c = new Connection(servername);
            try
            {
                // Connect to ConfigMgr
                c.Connect();

                // Create object
                IResultObject objectColl = c.WqlConnection.CreateInstance("SMS_Collection");

                // Set properties
                objectColl["Name"].StringValue = newCollectionName;
                // The enum cast writes 1 for User and 2 for Device.
                objectColl["CollectionType"].IntegerValue = (int) collectionType;
                objectColl["Comment"].StringValue = newCollectionComment;
                objectColl["OwnedByThisSite"].BooleanValue = ownedByThisSite;
                objectColl["RefreshType"].IntegerValue = refreshType;
                objectColl["ReplicateToSubSites"].BooleanValue = replicateToSubSites;
                objectColl["LimitToCollectionID"].StringValue = limitingCollectionID;

                // Set refresh schedule
                if (refreshType == PERIODIC_REFRESH)
                {
                    // The periodic case gets exactly one schedule: a one-day interval from the
                    // fixed start-time string, with isGmt false.
                    List<IResultObject> refreshSchedules = new List<IResultObject>();

                    // Create a schedule to update daily.
                    IResultObject sched = CreateDaylyRecurringScheduleToken(1, "20100101000000.000000+***", false);

                    // Add the schedule to the refresh schedule list.
                    refreshSchedules.Add(sched);

                    // Add the schedule to the collection being created/updated.
                    objectColl.SetArrayItems("RefreshSchedule", refreshSchedules);
                }

                // Put writes the new instance. Get reloads it so that the provider-assigned
                // CollectionID is filled in before it is used for the move and the return value.
                objectColl.Put();
                objectColl.Get();

                try
                {
                    // A null, empty or non-numeric value throws here. That error is caught below
                    // and rethrown as a plain Exception, after the collection already exists.
                    int parentCollectionId = int.Parse(existingParentCollectionID);
                    
                    // Move collection to designated folder, typically the ConfigMgr Portal Folder
                    Dictionary<string, object> paramsDict = new Dictionary<string, object>();
                    // MoveMembers takes an array of instance keys, which here holds a single
                    // entry: the new CollectionID.
                    string[] instanceKeys = new string[] { objectColl["CollectionID"].StringValue };
                    paramsDict.Add("InstanceKeys", instanceKeys);
                    // The move names container 0 as its source and the parsed ID as its target.
                    paramsDict.Add("ContainerNodeID", 0);
                    paramsDict.Add("TargetContainerNodeID", parentCollectionId);
                    paramsDict.Add("ObjectType", objectType);

                    // MoveMembers is a static method, so it is run on the SMS_ObjectContainerItem
                    // class rather than on an instance.
                    c.WqlConnection.ExecuteMethod("SMS_ObjectContainerItem", "MoveMembers", paramsDict); 
                }
                catch (Exception ex)
                {
                    // Any failure in the move step becomes a plain Exception here. The outer
                    // SmsException handler therefore never sees it, and the message carries no
                    // Details.
                    throw new Exception("Failed to create collection. Error: " + ex.Message);
                }

                return objectColl["CollectionID"].StringValue;
            }
            catch (SmsException ex)
            {
                // Only failures of the connect, create, Put and Get steps reach this handler. Its
                // message adds the provider's Details after the Message.
                throw new Exception("Failed to create collection. Error: " +ex.Message+"."+ ex.Details);
            }
            finally
            {
                // Runs on success and on every throw path, so each call releases its own
                // connection.
                c.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when Put completes. An SmsException gives false, and any other
        /// exception propagates after the connection is disposed.
        /// </summary>
        public Boolean UpdateCollectionComment(string collectionID, string collectionComment)
        {
            Connection c = new Connection(servername);
            Boolean bRet = false;
            try
            {
                c.Connect();
                // Builds the instance object path keyed on CollectionID. The ID is escaped so that
                // a quote inside it cannot end the key literal.
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                objectColl["Comment"].StringValue = collectionComment;
                // Only the Comment property is changed before the write, and the other values come
                // from the instance just loaded.
                objectColl.Put();
                bRet = true;
            }
            catch (SmsException)
            {
                bRet = false;
            }
            finally
            {
                c.Dispose();
            }
            return bRet;
        }

        /// <summary>
        /// Move collection to a new parent.
        /// </summary>
        /// <param name="collectionID">CollectionID</param>
        /// <param name="existingParentCollectionID">New Parent CollectionID</param>
        public void MoveCollection(string collectionID, string existingParentCollectionID)
        {
            // Re-parents a collection by editing SMS_CollectToSubCollect links. It first deletes
            // every link where this collection is the child and the parent differs from the new
            // one, and then writes a link to the new parent. If the new parent is already linked,
            // that link is kept and the same pair is written again.
            Connection c  = new Connection(servername);
            try
            {
                c.Connect();
                // The <> condition spares an existing link to the requested parent from deletion.
                string wqlQuery = @"SELECT parentCollectionID, subCollectionID FROM SMS_CollectToSubCollect WHERE subCollectionID = '" + EscapeWql(collectionID) + @"' AND parentCollectionID <> '" + EscapeWql(existingParentCollectionID) + @"'"; 

                // get existing parent collection SMS_CollectToSubCollect object
                IResultObject collectNodesResults = c.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                foreach (IResultObject obj in collectNodesResults)
                {
                    // Each query row is loaded in full with Get before Delete removes it.
                    obj.Get();
                    obj.Delete();
                }

                // The new link instance takes both keys from the method's arguments.
                IResultObject embeddedProperty  = c.WqlConnection.CreateInstance("SMS_CollectToSubCollect");
                embeddedProperty["parentCollectionID"].StringValue = existingParentCollectionID;
                embeddedProperty["subCollectionID"].StringValue = collectionID;
                // This Put is reached only after all old links have been deleted. If it fails, the
                // collection can be left with no parent link.
                embeddedProperty.Put();
            }
            catch (SmsException ex)
            {
                throw new Exception("Failed to move collection. Error: " + ex.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// An empty ID skips the connect and delete entirely, but the finally block still disposes
        /// the unopened connection. A null ID is not equal to "", so it goes on to the lookup.
        /// </summary>
        public void DeleteCollection(string collectionID)
        {
            Connection c = new Connection(servername);
            try
            {
                if (collectionID != "")
                {
                    c.Connect();
                    IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");
                    objectColl.Delete();
                }
            }
            catch (SmsException ex)
            {
                throw new Exception("Failed to delete collection having CollectionID " + collectionID + ". Error: " + ex.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Gets the Collection ID of a collection based on its name
        /// </summary>
        /// <param name="collectionName">The name of the collection</param>
        /// <returns>The CollectionID of the collection</returns>
        public string GetCollectionID(string collectionName)
        {
            // Looks the collection up by exact Name. If several collections share the name, the
            // last row enumerated wins. No match, or any failure, returns "".
            Connection c = new Connection(servername);
            try
            {
                c.Connect();
                string collectionID = "";
                string wqlQuery = "SELECT CollectionID from SMS_Collection WHERE Name = '" + EscapeWql(collectionName) + "'";
                IResultObject result = c.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                // Each row overwrites the previous value, so only the final row's ID is kept.
                foreach (IResultObject obj in result)
                {
                    collectionID = obj["CollectionID"].StringValue;
                }
                return collectionID;
            }
            catch
            {
                // All exceptions are swallowed, so callers cannot tell a failure from a missing
                // name.
                return "";
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Gets the last membership update time of a collection based on its CollectionID
        /// </summary>
        /// <param name="collectionId">The CollectionID of the collection</param>
        /// <returns>The last membership update time of the collection</returns>
        public DateTime GetCollectionLastMembershipUpdateTime(string collectionId)
        {
            // Returns DateTime.MinValue when the collection is not found or the query fails.
            // WaitForCollectionMembershipUpdate depends on this, because MinValue never counts as
            // a newer update.
            Connection c = new Connection(servername);
            DateTime lastMembershipUpdate = DateTime.MinValue;
            try
            {
                c.Connect();
                string wqlQuery = String.Format("SELECT LastMemberChangeTime from SMS_Collection WHERE CollectionID = '{0}'", EscapeWql(collectionId));
                IResultObject result = c.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                foreach (IResultObject obj in result)
                {
                    // With more than one row, the last one read wins, although a CollectionID
                    // filter normally yields at most one row.
                    lastMembershipUpdate = obj["LastMemberChangeTime"].DateTimeValue;
                }
                return lastMembershipUpdate;
            }
            catch
            {
                return lastMembershipUpdate;
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Gets the type of collection based on its CollectionID
        /// </summary>
        /// <returns>User= 1, Device = 2</returns>
        public int GetCollectionType(string collectionID)
        {
            // Returns the raw CollectionType: 1 for user and 2 for device, as in the enum. It
            // returns 0 when there is no match or any error.
            Connection c = new Connection(servername);
            try
            {
                c.Connect();
                int collectionType = 0;
                string wqlQuery = "SELECT CollectionType from SMS_Collection WHERE CollectionID = '" + EscapeWql(collectionID) + "'";
                IResultObject result = c.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                foreach (IResultObject obj in result)
                {
                    collectionType = obj["CollectionType"].IntegerValue;
                }
                return collectionType;
            }
            catch
            {
                // 0 matches neither enum value. DeleteADGroupWQLQuery therefore treats a failed
                // lookup as a computer collection.
                return 0;
            }
            finally
            {
                c.Dispose();
            }
        }

        // Use the resource (user or computer) specified to make the membership direct to the collection
        /// <param name="collectionID">The collection to which the direct rule is to be applied</param>
        /// <param name="resourceClassName">SMS_R_System for computers and SMS_R_User for users</param>
        /// <param name="resourceID">The resource ID of the computer or user</param>
        public void CreateDirectRule(string collectionID, string resourceClassName, uint resourceID)
        {
            // Adds one direct membership rule and then asks for a refresh. The checkpoint counter
            // records how far the steps got, and it is appended to the error text. For example, a
            // failure inside AddMembershipRule leaves checkpoint at 3, giving "<message> pos 3".
            // Failures before the rule name is set report pos 0, and only SmsException is caught.
            Connection c = new Connection(servername);
            int checkpoint = 0;
            try
            {
                // Connect to ConfigMgr
                c.Connect();

                // Get Collection
                IResultObject objectCollection = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");
                
                // Build Direct Membership rule
                IResultObject directMembershipRuleObject = c.WqlConnection.CreateInstance("SMS_CollectionRuleDirect");
                directMembershipRuleObject["ResourceClassName"].StringValue = resourceClassName;
                // Widening the uint to long keeps every resource ID non-negative. For example,
                // 16777220 stays 16777220.
                directMembershipRuleObject["ResourceID"].LongValue = ((long)resourceID);


                // The Computer helper is built with the same server name as this instance.
                Computer Pc = new Computer(servername);

                // The test is a case-insensitive substring match. "SMS_R_System" contains "system"
                // and gets the computer name, while "SMS_R_User" does not and gets the user name
                // looked up by the ID cast to int.
                if (resourceClassName.ToLower().Contains("system"))
                    directMembershipRuleObject["RuleName"].StringValue = Pc.WMIComputerName(resourceID, false);
                else
                    directMembershipRuleObject["RuleName"].StringValue = GarneRel.ConfigMgr.Query.GetUserNameByID((int)resourceID);

                checkpoint = 1;
                // Add rule to collection
                Dictionary<string, object> addRuleParams = new Dictionary<string, object>();
                checkpoint = 2;
                addRuleParams.Add("collectionRule", directMembershipRuleObject);
                checkpoint = 3;
                // AddMembershipRule is run on the loaded collection instance, and the rule object
                // is passed under the parameter name collectionRule.
                IResultObject addRuleOuput = objectCollection.ExecuteMethod("AddMembershipRule", addRuleParams);

                checkpoint = 4;
                // Commit changes
                Dictionary<string, object> collectionUpdateParams = new Dictionary<string, object>();
                checkpoint = 5;
                collectionUpdateParams.Add("IncludeSubCollections", false);
                checkpoint = 6;
                // The refresh is requested with IncludeSubCollections false, so only this
                // collection's membership is re-evaluated.
                objectCollection.ExecuteMethod("RequestRefresh", collectionUpdateParams);
                checkpoint = 7;
            }
            catch (SmsException ex)
            {
                // The original exception is not kept as the inner exception. Only its message and
                // the checkpoint number reach the caller.
                throw new Exception(ex.Message + " pos " + checkpoint);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Builds one embedded SMS_CollectionRuleDirect per dictionary entry, using the key as the
        /// resource ID and the value as the rule name. All rules are sent in a single
        /// AddMembershipRules call, followed by a single refresh. An empty dictionary still sends
        /// an empty list and requests a refresh.
        /// </summary>
        public void CreateDirectRuleMultiple(string collectionID, string resourceClassName, IDictionary<uint, string> resources)
        {
            Connection c = new Connection(servername);
            
            try
            {
                // Connect to ConfigMgr
                c.Connect();

                // Get Collection
                IResultObject objectCollection = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                List<IResultObject> rules = new List<IResultObject>();

                // Build Direct Membership rules
                foreach(KeyValuePair<uint, string> kvp in resources)
                {
                    IResultObject directMembershipRuleObject = c.WqlConnection.CreateEmbeddedObjectInstance("SMS_CollectionRuleDirect");
                    
                    directMembershipRuleObject["ResourceClassName"].StringValue = resourceClassName;
                    // The uint key converts implicitly to long, so no cast is needed here, unlike
                    // in CreateDirectRule.
                    directMembershipRuleObject["ResourceID"].LongValue = kvp.Key;
                    directMembershipRuleObject["RuleName"].StringValue = kvp.Value;

                    rules.Add(directMembershipRuleObject);
                }

                // Add rules to collection
                Dictionary<string, object> addRuleParams = new Dictionary<string, object>();
                // The plural method expects the list under the parameter name collectionRules.
                addRuleParams.Add("collectionRules", rules);
                objectCollection.ExecuteMethod("AddMembershipRules", addRuleParams);

                // Commit changes
                Dictionary<string, object> collectionUpdateParams = new Dictionary<string, object>();
                collectionUpdateParams.Add("IncludeSubCollections", false);
                objectCollection.ExecuteMethod("RequestRefresh", collectionUpdateParams);
            }
            catch (SmsException ex)
            {
                // Only SmsException is translated, keeping just the message. Other exceptions pass
                // through unchanged after dispose.
                throw new Exception(ex.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Delete a device from a collection
        /// </summary>
        /// <param name="collectionID">The collection from which to remove the record</param>
        /// <param name="netBiosName">The computer being removed</param>
        public void DeleteDirectRule(string collectionID, string netBiosName)
        {
            // Deletes every rule, of any type, whose RuleName equals netBiosName when both are
            // lower-cased. Each match is deleted with its own DeleteMembershipRule call, using the
            // rule object read from the CollectionRules array.
            Connection c = new Connection(servername);

            try
            {
                c.Connect();
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");
                
                // The rule array is read once, so the deletions made in the loop do not change the
                // list being walked.
                List<IResultObject> collectionRules = objectColl.GetArrayItems("CollectionRules");
                foreach (IResultObject rule in collectionRules)
                {
                    // ToLower uses the current culture. A null RuleName or a null netBiosName
                    // throws a NullReferenceException, which this handler does not catch.
                    if (rule["RuleName"].StringValue.ToLower().Equals(netBiosName.ToLower()))
                    {
                        Dictionary<string, object> deleteParams = new Dictionary<string, object>();
                        deleteParams.Add("collectionRule", rule);
                        objectColl.ExecuteMethod("DeleteMembershipRule", deleteParams);
                    }
                }          
            }
            catch (SmsException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Removes every rule in CollectionRules, whatever its type, so query rules are removed
        /// too. A collection with no rules leaves the loop without any call.
        /// </summary>
        public void DeleteDirectRule(string collectionID)
        {
            Connection c = new Connection(servername);

            try
            {
                c.Connect();
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                List<IResultObject> collectionRules = objectColl.GetArrayItems("CollectionRules");
                foreach (IResultObject rule in collectionRules)
                {
                    Dictionary<string, object> deleteParams = new Dictionary<string, object>();
                    deleteParams.Add("collectionRule", rule);
                    objectColl.ExecuteMethod("DeleteMembershipRule", deleteParams);
                }
            }
            catch (SmsException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// For each rule, every name in the array is compared case-insensitively. If the same name
        /// appears twice in the array, DeleteMembershipRule is called twice for that one rule.
        /// </summary>
        public void DeleteDirectRuleMultiple(string collectionID, string[] netBiosName)
        {
            Connection c = new Connection(servername);

            try
            {
                c.Connect();
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                List<IResultObject> collectionRules = objectColl.GetArrayItems("CollectionRules");
                foreach (IResultObject rule in collectionRules)
                {
                    for (int i = 0; i < netBiosName.Length; i++)
                    {
                        if (rule["RuleName"].StringValue.ToLower().Equals(netBiosName[i].ToLower()))
                        {
                            Dictionary<string, object> deleteParams = new Dictionary<string, object>();
                            deleteParams.Add("collectionRule", rule);
                            objectColl.ExecuteMethod("DeleteMembershipRule", deleteParams);
                        }
                    }
                }
            }
            catch (SmsException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Builds an embedded SMS_ST_RecurInterval in which only MinuteSpan is non-zero and every
        /// duration is 0. For example, MinutSpan 15 describes a 15-minute repeat from startTime.
        /// The returned object is meant to be placed in a collection's RefreshSchedule array.
        /// </summary>
        public IResultObject CreateMinutelyRecurringScheduleToken(int MinutSpan, string startTime, bool isGmt)
        {
            Connection c = new Connection(servername);

            try
            {
                c.Connect();
                IResultObject objectRecur = c.WqlConnection.CreateEmbeddedObjectInstance("SMS_ST_RecurInterval");
                objectRecur["DayDuration"].IntegerValue = 0;
                objectRecur["HourDuration"].IntegerValue = 0;
                objectRecur["MinuteDuration"].IntegerValue = 0;
                objectRecur["DaySpan"].IntegerValue = 0;
                objectRecur["HourSpan"].IntegerValue = 0;
                objectRecur["MinuteSpan"].IntegerValue = MinutSpan;
                objectRecur["StartTime"].StringValue = startTime;
                objectRecur["IsGMT"].BooleanValue = isGmt;

                return objectRecur;

            }
            catch (SmsException ex)
            {
                // The message is taken from the inner exception, not from the SmsException itself.
                throw new Exception("Failed. Error: " + ex.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }

        }

        /// <summary>
        /// This is the hourly variant of the schedule builder, where HourSpan is the only non-zero
        /// span.
        /// </summary>
        public IResultObject CreateHourlyRecurringScheduleToken(int HourSpan, string startTime, bool isGmt)
        {
            Connection c = new Connection(servername);

            try
            {
                c.Connect();
                IResultObject objectRecur = c.WqlConnection.CreateEmbeddedObjectInstance("SMS_ST_RecurInterval");
                objectRecur["DayDuration"].IntegerValue = 0;
                objectRecur["HourDuration"].IntegerValue = 0;
                objectRecur["MinuteDuration"].IntegerValue = 0;
                objectRecur["DaySpan"].IntegerValue = 0;
                objectRecur["HourSpan"].IntegerValue = HourSpan; 
                objectRecur["MinuteSpan"].IntegerValue = 0;
                objectRecur["StartTime"].StringValue = startTime; 
                objectRecur["IsGMT"].BooleanValue = isGmt;
                return objectRecur;

            }
            catch (SmsException ex)
            {
                throw new Exception("Failed. Error: " + ex.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// This is the daily variant of the schedule builder, where DaySpan is the only non-zero
        /// span. CreateCollection calls it with 1, and AddADGroupWQLQuery calls it with values from
        /// Settings.
        /// </summary>
        public IResultObject CreateDaylyRecurringScheduleToken(int DaySpan, string startTime, bool isGmt)
        {
            Connection c = new Connection(servername);

            try
            {
                c.Connect();
                IResultObject objectRecur = c.WqlConnection.CreateEmbeddedObjectInstance("SMS_ST_RecurInterval");
                objectRecur["DayDuration"].IntegerValue = 0;
                objectRecur["HourDuration"].IntegerValue = 0;
                objectRecur["MinuteDuration"].IntegerValue = 0;
                objectRecur["DaySpan"].IntegerValue = DaySpan;
                objectRecur["HourSpan"].IntegerValue = 0;
                objectRecur["MinuteSpan"].IntegerValue = 0;
                objectRecur["StartTime"].StringValue = startTime;
                objectRecur["IsGMT"].BooleanValue = isGmt;
                return objectRecur;

            }
            catch (SmsException ex)
            {
                throw new Exception("Failed. Error: " + ex.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Check if the collection has the specified WQL query, regardless of whether it is enabled or not
        /// </summary>
        /// <param name="containingText">The text that the query must contain</param>
        /// <returns>If the collection has the WQL rule</returns>
        public bool ExistsCollectionWQLQuery(string collectionID, string containingText)
        {
            // Reads the rules table from Query.GetCollectionRules and checks for a
            // case-insensitive substring match on QueryName, so "MemberList" also matches
            // "OldMemberList2". An empty containingText matches any row. No connection is opened
            // here.
            bool exists = false;
            System.Data.DataTable rules = GarneRel.ConfigMgr.Query.GetCollectionRules(collectionID);
            foreach (System.Data.DataRow dr in rules.Rows)
            {
                if (dr["QueryName"].ToString().ToLower().Contains(containingText.ToLower()))
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Check if the specified AD group has a member query
        /// </summary>
        public bool ExistsADGroupWQLQuery(string collectionID, string adGroupName)
        {
            // Matches on the suffix of the names AddADGroupWQLQuery builds. "Query Computer
            // members for AD group DOM\Grp" and the User form both end with " members for ad group
            // dom\grp".
            bool exists = false;
            System.Data.DataTable rules = GarneRel.ConfigMgr.Query.GetCollectionRules(collectionID);
            foreach (System.Data.DataRow dr in rules.Rows)
            {
                if (dr["QueryName"].ToString().ToLower().EndsWith(" members for ad group " + adGroupName.ToLower()))
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Returns the QueryExpression of the first rule whose RuleName equals queryName exactly.
        /// It returns an empty string when no rule matches, which callers use as the "no such
        /// query" signal.
        /// </summary>
        public string GetCollectionWQLQuery(string collectionID,string queryName)
        {
            string queryExpression = string.Empty;
            Connection c = new Connection(servername);
            try
            {
                c.Connect();
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");
               
                List<IResultObject> collectionRules = objectColl.GetArrayItems("CollectionRules");
                foreach (IResultObject rule in collectionRules)
                {
                    // String == on the PropertyList values compares ordinally, so "memberlist"
                    // does not match "MemberList".
                    if (rule.PropertyList["RuleName"] == queryName)
                    {
                        queryExpression = rule.PropertyList["QueryExpression"];
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure, including a failed connect, is rethrown with the inner exception's
                // message.
                throw new Exception("Error in Collection.GetCollectionWQLQuery: " + err.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }

            return queryExpression;
        }

        /// <summary>
        /// Proceeds only when GetCollectionWQLQuery finds a non-empty expression for the name. That
        /// lookup opens and closes its own connection before this method opens a second one.
        /// </summary>
        public void UpdateCollectionWQLQuery(string collectionID, string queryName, string queryExpression)
        {

            if (GetCollectionWQLQuery(collectionID, queryName) != string.Empty)
            {
                
                Connection c = new Connection(servername);
                try
                {
                    c.Connect();

                    //  validate the query
                    Dictionary<string, object> validatequeryParameters = new Dictionary<string, object>();
                    validatequeryParameters.Add("WQLQuery", queryExpression);
                    // A provider error raised by ValidateQuery ends the method before the
                    // collection is loaded or changed.
                    IResultObject returnValidate = c.WqlConnection.ExecuteMethod("SMS_CollectionRuleQuery", "ValidateQuery", validatequeryParameters);

                    IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");
                    // Get the existing collection rules.
                    List<IResultObject> collectionRules = objectColl.GetArrayItems("CollectionRules");

                    
                    foreach (IResultObject rule in collectionRules)
                    {
                        // Only the first rule with the exact name is changed, because the loop
                        // breaks after it.
                        if (rule.PropertyList["RuleName"] == queryName)
                        {
                            	// Update its query expression with our new query
                            rule.PropertyList["QueryExpression"] = queryExpression;
                            break;
                        }
                    }

                    // Set the items in our array
                    objectColl.SetArrayItems("CollectionRules", collectionRules);
                    // Commit changes
                    objectColl.Put();
                    // The refresh is sent with null parameters, so no IncludeSubCollections value
                    // is given.
                    objectColl.ExecuteMethod("RequestRefresh", null);


                }
                catch (Exception err)
                {
                    throw new Exception("Failed. Error: " + err.InnerException.Message);
                }
                finally
                {
                    c.Dispose();
                }
            }

        }

        /// <summary>
        /// Add a WQL query to a collection specifying a member ship of an AD group
        /// </summary>
        /// <param name="collectionID">CollectionID of the collection being update</param>
        /// <param name="adGroupName">AD group (DOMAIN\Group)</param>
        /// <param name="isUCD">TRUE : This is for a user collection. FALSE : This is for a computer collection</param>
        public void AddADGroupWQLQuery(string collectionID, string adGroupName, bool isUCD)
        {
            // Adds a query rule that selects the members of an AD group. It also replaces the
            // collection's refresh schedule with one built from Settings, sets the refresh type
            // (6, or 2 if 6 is refused), adds the rule and requests a refresh. The schedule and
            // type are saved before the rule is added, so a failure in AddMembershipRule leaves
            // them changed.
            Connection c = new Connection(servername);
            try
            {
                // Connect to ConfigMgr
                c.Connect();
                // Get collection
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                // Set query based on computer or users
                string queryExpression = "";
                // User collections filter SMS_R_User on UserGroupName, while device collections
                // filter SMS_R_System on SystemGroupName through an IN subquery.
                if (isUCD)
                {
                    queryExpression = @"select SMS_R_USER.ResourceID,SMS_R_USER.ResourceType,SMS_R_USER.Name,SMS_R_USER.UniqueUserName,SMS_R_USER.WindowsNTDomain from SMS_R_User where SMS_R_User.UserGroupName = '" + EscapeWql(adGroupName) + "'";
                }
                else
                {

                    queryExpression = @"select SMS_R_SYSTEM.ResourceID,SMS_R_SYSTEM.ResourceType,SMS_R_SYSTEM.Name,SMS_R_SYSTEM.SMSUniqueIdentifier, SMS_R_SYSTEM.ResourceDomainORWorkgroup,SMS_R_SYSTEM.Client from SMS_R_System where SMS_R_System.ResourceId IN (Select ResourceID from SMS_R_System where SMS_R_System.SystemGroupName = '" + EscapeWql(adGroupName) + "')";
                    
                }

                // Validate query
                Dictionary<string, object> validatequeryParameters = new Dictionary<string, object>();
                validatequeryParameters.Add("WQLQuery", queryExpression);
                IResultObject returnValidate = c.WqlConnection.ExecuteMethod("SMS_CollectionRuleQuery", "ValidateQuery", validatequeryParameters);

                // Create new query rule
                IResultObject queryRuleObject = c.WqlConnection.CreateInstance("SMS_CollectionRuleQuery");
                queryRuleObject["QueryExpression"].StringValue = queryExpression;
                // ExistsADGroupWQLQuery and DeleteADGroupWQLQuery rebuild or match this exact
                // name, so its wording must not change on its own. For example: "Query User
                // members for AD group DOM\Sales".
                queryRuleObject["RuleName"].StringValue = "Query " + (isUCD ? "User" : "Computer") + " members for AD group " + adGroupName;


                // CREATE schedule
                Collection col = new Collection();
                List<IResultObject> refreshSchedules = new List<IResultObject>();
                if (isUCD)
                {
                    // Only the exact strings "Day" and "Hour" are recognized. Any other value
                    // leaves the list empty, and an empty RefreshSchedule array is then written.
                    if (Settings.UserCollectionsQueryIntervalType == "Day")
                    {
                        refreshSchedules.Add(col.CreateDaylyRecurringScheduleToken(Settings.UserCollectionsQueryIntervalValue, "20100101000000.000000+***", true));
                    }
                    else if (Settings.UserCollectionsQueryIntervalType == "Hour")
                    {
                        refreshSchedules.Add(col.CreateHourlyRecurringScheduleToken(Settings.UserCollectionsQueryIntervalValue, "20100101000000.000000+***", true));
                    }

                }
                else
                {
                    // The device settings use lower-case plural names ("days", "hours",
                    // "minutes"). An unmatched value leaves the schedule list empty.
                    switch (Settings.ADGroupQueryIntervalType)
                    {
                        case "days":
                            refreshSchedules.Add(col.CreateDaylyRecurringScheduleToken(Settings.ADGroupQueryIntervalValue, "20100101000000.000000+***", true));
                            break;
                        case "hours":
                            refreshSchedules.Add(col.CreateHourlyRecurringScheduleToken(Settings.ADGroupQueryIntervalValue, "20100101000000.000000+***", true));
                            break;
                        case "minutes":
                            refreshSchedules.Add(col.CreateMinutelyRecurringScheduleToken(Settings.ADGroupQueryIntervalValue, "20100101000000.000000+***", true));
                            break;
                    }
                }

                // The whole RefreshSchedule array is replaced, so any earlier schedules on the
                // collection are dropped.
                objectColl.SetArrayItems("RefreshSchedule", refreshSchedules);

                // Commit rules
                objectColl.Put();
                


               
                // Try setting collection type to continous
                try
                {
                    // Continuous = 6
                    objectColl["RefreshType"].IntegerValue = 6;
                    // If the provider rejects this Put, the catch below retries with
                    // PERIODIC_REFRESH. A failure of that second Put goes to the outer handler.
                    objectColl.Put();
                }
                catch
                {
                    // If it fails, periodical = 2
                    objectColl["RefreshType"].IntegerValue = PERIODIC_REFRESH;
                    objectColl.Put();
                }


                
                // Add query rule
                Dictionary<string, object> queryRuleParameters = new Dictionary<string, object>();
                queryRuleParameters.Add("collectionRule", queryRuleObject);
                // The rule is added only after the refresh settings have been saved.
                IResultObject returnValue = objectColl.ExecuteMethod("AddMembershipRule", queryRuleParameters);
                
                // Commit changes
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("IncludeSubCollections", false);          
                objectColl.ExecuteMethod("RequestRefresh", parameters);
            }
            catch (Exception err)
            {
                // This wraps every exception type, using the inner exception's message.
                throw new Exception("Failed. Error: " + err.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        public void DeleteADGroupWQLQuery(string collectionID, string adGroupName)
        {
            // Deletes the AD group query rule by passing DeleteMembershipRule a rule object that
            // holds only the rebuilt RuleName. GetCollectionType opens a separate connection, and
            // if that lookup fails it returns 0, so the "Computer" wording is used.
            Connection c = new Connection(servername);
            try
            {
                // Connect to ConfigMgr
                c.Connect();
                // Get collection object
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");
                // Create new query rule
                IResultObject queryRuleObject = c.WqlConnection.CreateInstance("SMS_CollectionRuleQuery");
                // This name carries the "User"/"Computer" word from the collection type, as
                // AddADGroupWQLQuery builds it.
                queryRuleObject["RuleName"].StringValue = "Query " + (GetCollectionType(collectionID) == (int)CollectionType.User ? "User" : "Computer") + " members for AD group " + adGroupName;

                // Delete query rule
                Dictionary<string, object> queryRuleParameters = new Dictionary<string, object>();
                queryRuleParameters.Add("collectionRule", queryRuleObject);
                IResultObject returnValue = objectColl.ExecuteMethod("DeleteMemberShipRule", queryRuleParameters);

            }
            catch (Exception err)
            {
                throw new Exception("Failed. Error: " + err.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Request collection membership refresh for given collection
        /// </summary>
        public void UpdateCollectionMembership(string collectionID)
        {
            // Requests a membership re-evaluation for one collection. The shown code sends
            // parameters only when the version check fails. In that case IncludeSubCollections is
            // false.
            Connection c = new Connection(servername);
            try
            {
                c.Connect();
                // Get collection
                IResultObject objectCollection = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                // Request refresh
                if (objectCollection != null)
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    // When the version check passes, RequestRefresh is called with null
                    // parameters. The parameter dictionary created above then stays unused on that
                    // path.
                    if (GlobalSettings.IsConfigMgr2012Plus())
                    {
                        objectCollection.ExecuteMethod("RequestRefresh", null);
                    }
                    else
                    {
                        parameters.Add("IncludeSubCollections", false);
                        objectCollection.ExecuteMethod("RequestRefresh", parameters);
                    }
                }
            }
            catch (Exception err)
            {
                throw new Exception("Failed. Error in UpdateCollectionMembership: " + err.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }




        public void DeleteAllADGroupWQLQueries(string collectionID)
        {
            // Deletes every query rule listed for the collection by Query.GetCollectionQueryRules,
            // not only the AD group rules. Each rule is identified by its QueryKey, sent as
            // QueryID. A QueryKey that does not parse as an int ends the loop with an exception,
            // and the rules deleted before it stay deleted.
            Connection c = new Connection(servername);
            try
            {
                // Connect to ConfigMgr
                c.Connect();

                // Get collection
                IResultObject coll = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");



                // Collect all query rules
                System.Data.DataTable queryRules = GarneRel.ConfigMgr.Query.GetCollectionQueryRules(collectionID);

                int deletedRules = 0;                

                // Delete all query rules
                foreach (System.Data.DataRow dr in queryRules.Rows)
                {                                      
                    // Create new query rule
                    IResultObject queryRuleObject = c.WqlConnection.CreateInstance("SMS_CollectionRuleQuery");
                    // Only QueryID is set on the rule object, so the deletion matches by that key
                    // and not by name.
                    queryRuleObject["QueryID"].IntegerValue = int.Parse(dr["QueryKey"].ToString());
                    
                    // Delete query rule
                    Dictionary<string, object> queryRuleParameters = new Dictionary<string, object>();
                    queryRuleParameters.Add("collectionRule", queryRuleObject);
                    IResultObject returnValue = coll.ExecuteMethod("DeleteMemberShipRule", queryRuleParameters);

                    deletedRules = deletedRules + 1;
                }

                // The count logged is the number of delete calls that returned, counted one per
                // row.
                Logging.AddNew(LogType.Packages, "Found and deleted " + deletedRules + " prior query rules.", LogLevel.Debug);
            }
            catch (Exception err)
            {
                throw new Exception("Failed. Error: " + err.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        //
        // Targeted collections
        //
        private static string wqlListOfQueryName = "MemberList";
        /// <summary>
        /// Selects whether CommitListOfWQLQuery adds the given names to the MemberList set or
        /// removes them from it.
        /// </summary>
        private enum ListOfActionType { Add, Remove }
              
        /// <summary>
        /// The single name is upper-cased before it is stored. The list overloads pass names
        /// unchanged, but matching in the set is case-insensitive either way.
        /// </summary>
        public void AddComputerToListOfWQL(string collectionID, string computerName)
        {
            List<string> compList = new List<string>();
            compList.Add(computerName.ToUpper());
            CommitListOfWQLQuery(collectionID, ListOfActionType.Add, compList);
        }

        public void AddComputersToListOfWQL(string collectionID, List<string> computers)
        {
            CommitListOfWQLQuery(collectionID, ListOfActionType.Add, computers);            
        }

        public void RemoveComputersFromListOfWQL(string collectionID, List<string> computers)
        {
            CommitListOfWQLQuery(collectionID, ListOfActionType.Remove, computers);
        }

        public void RemoveComputerFromListOfWQL(string collectionID, string computerName)
        {
            List<string> compList = new List<string>();
            compList.Add(computerName.ToUpper());
            CommitListOfWQLQuery(collectionID, ListOfActionType.Remove, compList);
        }

        /// <summary>
        /// Removes the whole MemberList rule by name. The existence check uses a substring match,
        /// while DeleteWQLQuery sends the exact name.
        /// </summary>
        public void RemoveAllComputersFromListOfWQL(string collectionID)
        {
            if ((ExistsCollectionWQLQuery(collectionID, wqlListOfQueryName)))
            {
                DeleteWQLQuery(collectionID, wqlListOfQueryName);
            }
        }        

        /// <summary>
        /// Keeps the "MemberList" query rule as a quoted, comma-separated IN list of NetBIOS names.
        /// It parses the current list, adds or removes the given names, and then updates or creates
        /// the rule, or deletes it when the list becomes empty. For example, a current list
        /// ("PC1","PC2") with Remove of pc2 leaves ("PC1"), and the query is rewritten with that
        /// single name.
        /// </summary>
        private void CommitListOfWQLQuery(string collectionID, ListOfActionType action, List<string> computers)
        {
            string colName = GarneRel.ConfigMgr.Query.GetCollectionName(collectionID);

            Logging.AddNew(LogType.Distribution, "CommitListOfWQLQuery. Getting WQL Query for collection '" + colName + "' (" + collectionID +"). ", LogLevel.Debug);
            // This lookup runs on its own connection before the main one opens. An empty result
            // means the rule is missing or has an empty expression.
            string currentWQLQuery = GetCollectionWQLQuery(collectionID, wqlListOfQueryName);
            Logging.AddNew(LogType.Distribution, "CommitListOfWQLQuery. Current Collection WQL Query is '" + currentWQLQuery +"'. ", LogLevel.Debug);

            Connection c = new Connection(servername);
            try
            {
                // match is set only in the Remove branch. An Add always goes on to rebuild and
                // save the query, even when every name was already present.
                bool match = false;
                // Use HashSet to avoid having duplicate entries in the 'in (computer1,computer2,computer3)' list for the WQL query
                HashSet<string> endList = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
               
                // Connect to ConfigMgr
                c.Connect();

                // Fill the base query, the computer names must be enclosed in quotes.
                string baseWQLQuery = @"select SMS_R_SYSTEM.ResourceID,SMS_R_SYSTEM.ResourceType,SMS_R_SYSTEM.Name,SMS_R_SYSTEM.SMSUniqueIdentifier,SMS_R_SYSTEM.ResourceDomainORWorkgroup,SMS_R_SYSTEM.Client from SMS_R_System where SMS_R_System.NetbiosName in ";

                // CONSTRUCT THE LIST OF COMPUTERS FOR THE WQL

                // If we have an existing query, add its members to our ending list
                if (currentWQLQuery != string.Empty)
                {
                    // The parsed members keep their surrounding quotes, for example "\"PC1\"".
                    // That is why the checks below wrap each name in quotes before comparing.
                    endList = GetWQLListOfMembers(currentWQLQuery);
                }

                // Now fill the new targeted computers
                foreach (string comp in computers)
                {
                    if (action == ListOfActionType.Add)
                    {
                        // If the computer is not part of the existing ListOf query, we add it.
                        Logging.AddNew(LogType.Distribution, "Checking if computer '" + comp + "' should be added to memberlist on collection " + colName + ".", LogLevel.Debug);
                        // For example, comp PC1 becomes the key "PC1" with its quotes. Because the
                        // set ignores case, "pc1" counts as already present.
                        if (!endList.Contains("\"" + EscapeWql(comp) + "\""))
                        {
                            Logging.AddNew(LogType.Distribution, "Computer '" + comp + "' was not found, adding to memberlist on collection " + colName + ".", LogLevel.Debug);
                            endList.Add("\"" + EscapeWql(comp) + "\"");
                        }
                        else
                        {
                            Logging.AddNew(LogType.Distribution, "Computer '" + comp + "' was found in memberlist on collection " + colName + ", ignoring.", LogLevel.Debug);
                        }
                    }
                    else
                    {
                        // If the computer does not exist in the ListOf query, we dont need to remove it.
                        Logging.AddNew(LogType.Distribution, "Checking if computer '" + comp + "' should be removed from memberlist on collection " + colName + ".", LogLevel.Debug);
                        if (endList.Contains("\"" + EscapeWql(comp) + "\""))
                        {
                            Logging.AddNew(LogType.Distribution, "Computer '" + comp + "' was found, removing from memberlist on collection " + colName + ".", LogLevel.Debug);
                            endList.Remove("\"" + EscapeWql(comp) + "\"");
                            // match becomes true as soon as one given name is removed. With no
                            // removals, the method only logs and saves nothing.
                            match = true;
                        }
                        else
                        {
                            Logging.AddNew(LogType.Distribution, "Computer '" + comp + "' was not found in memberlist on collection " + colName + ", ignoring.", LogLevel.Debug);
                        }
                    }
                }

                // If a new computer was meant to be added   
                // OR at least one of the computers was found to be included in the ListOf query and must be removed:
                if (action == ListOfActionType.Add | match)
                {
                    //This means that we found at least one device to add to the ListOf query (either because it is new or because it was found in the list)
                    //OR... we found at least one device that is part of the ListOf query and must be removed.
                    // In this case, we shouldn't remove the query because there's at least one more device left.
                    if (endList.Count > 0)
                    {
                        // Concatenate our existing list of computers with the new computer we found.
                        string WQLQuery = baseWQLQuery + "(" + string.Join(",", endList) + ")";
                        // For example: the base query followed by ("PC1","PC2"), in set
                        // enumeration order.
                        Logging.AddNew(LogType.Distribution, "Final WQL Query will be '" + WQLQuery + "'.", LogLevel.Debug);

                        // Validate query
                        Dictionary<string, object> validatequeryParameters = new Dictionary<string, object>();
                        validatequeryParameters.Add("WQLQuery", WQLQuery);
                        Logging.AddNew(LogType.Distribution, "Now validating WQL Query '" + WQLQuery + "'.", LogLevel.Debug);
                        IResultObject returnValidate = c.WqlConnection.ExecuteMethod("SMS_CollectionRuleQuery", "ValidateQuery", validatequeryParameters);
                        // When ValidateQuery reports false, the change is only logged and nothing
                        // is written.
                        if (returnValidate["ReturnValue"].BooleanValue == true)
                        {
                            Logging.AddNew(LogType.Distribution, "Query is valid", LogLevel.Debug);
                            // The collection is loaded only after validation passes.
                            IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                            // Get the existing collection rules.
                            List<IResultObject> collectionRules = objectColl.GetArrayItems("CollectionRules");
                            bool found = false;

                            Logging.AddNew(LogType.Distribution, "Enumerating existing rules.", LogLevel.Debug);
                            // Iterate through the existing query rules, and if there's an existing ListOf rule, we update it.
                            foreach (IResultObject rule in collectionRules)
                            {
                                Logging.AddNew(LogType.Distribution, "Found rule '" + rule.PropertyList["RuleName"] + "'", LogLevel.Debug);
                                // The exact-name comparison finds only a rule named "MemberList".
                                // The first such rule is updated, and the loop then stops.
                                if (rule.PropertyList["RuleName"] == wqlListOfQueryName)
                                {
                                    Logging.AddNew(LogType.Distribution, "Rule is the one we need..", LogLevel.Debug);
                                    Logging.AddNew(LogType.Distribution, "Existing query rule expression: " + rule.PropertyList["QueryExpression"], LogLevel.Debug);
                                    Logging.AddNew(LogType.Distribution, "Updating queryexpression to " + WQLQuery, LogLevel.Debug);
                                    // The edit goes into the rule object inside the list. That is
                                    // why the list is written back with SetArrayItems before Put.
                                    rule["QueryExpression"].StringValue = WQLQuery;
                                    objectColl.SetArrayItems("CollectionRules", collectionRules);
                                    
                                    Logging.AddNew(LogType.Distribution, "Saving collection ruleset.", LogLevel.Debug);
                                    objectColl.Put();
                                    Logging.AddNew(LogType.Distribution, "Collection rule '" + wqlListOfQueryName + "' updated, requesting collection membership refresh for collection " + colName, LogLevel.Information);
                                    // Updating an existing rule requests a refresh with null
                                    // parameters, while creating a rule passes
                                    // IncludeSubCollections false.
                                    objectColl.ExecuteMethod("RequestRefresh", null);
                                    found = true;
                                    break;
                                }
                            }

                            // If there's no existing ListOf query rule, create a new query rule.
                            if (!found)
                            {
                                // Reached when the collection has no rule with the exact name, so
                                // a new query rule is created instead.
                                Logging.AddNew(LogType.Distribution, "Rule not found, creating.", LogLevel.Debug);
                                // Create new query rule
                                IResultObject queryRuleObject = c.WqlConnection.CreateInstance("SMS_CollectionRuleQuery");
                                Logging.AddNew(LogType.Distribution, "Setting queryexpression to " + WQLQuery, LogLevel.Debug);
                                queryRuleObject["QueryExpression"].StringValue = WQLQuery;
                                queryRuleObject["RuleName"].StringValue = wqlListOfQueryName;
                                Logging.AddNew(LogType.Distribution, "Saving new rule (" + wqlListOfQueryName + ").", LogLevel.Debug);
                                // Add query rule
                                Dictionary<string, object> queryRuleParameters = new Dictionary<string, object>();
                                queryRuleParameters.Add("collectionRule", queryRuleObject);
                                IResultObject returnValue = objectColl.ExecuteMethod("AddMembershipRule", queryRuleParameters);
                                Logging.AddNew(LogType.Distribution, "Collection rule '" + wqlListOfQueryName + "' created, requesting collection membership refresh for collection " + colName, LogLevel.Information);
                                // Commit changes
                                Dictionary<string, object> parameters = new Dictionary<string, object>();
                                parameters.Add("IncludeSubCollections", false);
                                // The refresh is requested only after the new rule has been added.
                                objectColl.ExecuteMethod("RequestRefresh", parameters);
                            }
                        }
                        else
                        {
                            // In this case the collection keeps its previous rule unchanged.
                            Logging.AddNew(LogType.Distribution, "Query is not valid, will not attempt to save.", LogLevel.Debug);
                        }
                    }
                    else
                    {
                        // In the extremely rare occurrence that we need to remove the last computer from the ListOf query, we won't want to leave an invalid (empty) query in the collection.
                        // That's why we check if we still have at least one device in our ListOf query before continuing.
                        if (currentWQLQuery != string.Empty)
                        {
                            // The rule is deleted only when the list is empty and there was a
                            // current query. With no current query and nothing left, nothing is
                            // written.
                            Logging.AddNew(LogType.Distribution, "Ended up with no members, removing existing query '" + wqlListOfQueryName + "' from collection " + colName + ".", LogLevel.Debug);
                            IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                            // Get the existing collection rules.
                            List<IResultObject> collectionRules = objectColl.GetArrayItems("CollectionRules");

                            // Iterate through the existing query rules, and if there's an existing ListOf rule, we remove it.
                            foreach (IResultObject rule in collectionRules)
                            {
                                if (rule.PropertyList["RuleName"] == wqlListOfQueryName)
                                {
                                    Logging.AddNew(LogType.Distribution, "Found rule '" + rule.PropertyList["RuleName"] + "'. Attempt to remove.", LogLevel.Debug);
                                    Dictionary<string, object> deleteParams = new Dictionary<string, object>();
                                    deleteParams.Add("collectionRule", rule);
                                    // The rule object read from the array is passed back so the
                                    // provider can identify which rule to delete.
                                    IResultObject returnValue = objectColl.ExecuteMethod("DeleteMembershipRule", deleteParams);
                                    Logging.AddNew(LogType.Distribution, "No member left in collection rule '" + wqlListOfQueryName + "'. Deleting and commiting changes on collection " + colName, LogLevel.Information);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Only a Remove in which none of the names was found reaches this branch.
                    Logging.AddNew(LogType.Distribution, "Computer is not in the existing membership query on collection " + colName + ", skipping.", LogLevel.Debug);
                }
            }
            catch (Exception err)
            {
                // Every failure, including one from the logging calls, is rethrown with the inner
                // exception's message.
                throw new Exception("Failed. Error: " + err.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Returns a List() of object from a WQL Query string. Format must be (element1,element2).
        /// </summary>
        private HashSet<string> GetWQLListOfMembers(string WQLQuery)
        {
            // Takes the text between the first "(" and the last ")" and splits it on commas into a
            // case-insensitive set. For example, '... in ("PC1","PC2")' gives "PC1" and "PC2" with
            // their quotes kept. A query with no "(" after position 0, or a parse error, returns
            // an empty set.
            HashSet<string> list = new HashSet<string>();
            try
            {
                if (WQLQuery.IndexOf("(") > 0)
                {
                    string tStr = WQLQuery.Substring(WQLQuery.IndexOf("("));
                    // If there is no ")", LastIndexOf returns -1 and the length becomes negative.
                    // Substring then throws, and the catch returns the empty set.
                    tStr = tStr.Substring(1, tStr.LastIndexOf(")") - 1);
                    // This set uses a case-insensitive comparer, like the set the caller built,
                    // so matching against existing members is case-insensitive.
                    list = new HashSet<string>(tStr.Split(','), StringComparer.OrdinalIgnoreCase);
                }
            }
            catch (Exception ex)
            {
                // Parse errors are logged at debug level and never reach the caller.
                Logging.AddNew(LogType.Distribution, "Error getting ListOf members from WQL query string. " + ex.Message, LogLevel.Debug);                
            }
            return list;
        }

        /// <summary>
        /// Delete a SCCM collection's wql query
        /// </summary>
        /// <param name="collectionID">Collection to have its wql query deleted</param>
        /// <param name="queryName">WQL query name to be deleted</param>
        public void DeleteWQLQuery(string collectionID, string queryName)
        {
            // Deletes a query rule by passing DeleteMembershipRule a rule object that holds only
            // the given RuleName.
            Connection c = new Connection(servername);
            try
            {
                // Connect to ConfigMgr
                c.Connect();
                // Get collection object
                IResultObject objectColl = c.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                // Create new query rule
                IResultObject queryRuleObject = c.WqlConnection.CreateInstance("SMS_CollectionRuleQuery");
                queryRuleObject["RuleName"].StringValue = queryName;

                // Delete query rule
                Dictionary<string, object> queryRuleParameters = new Dictionary<string, object>();
                queryRuleParameters.Add("collectionRule", queryRuleObject);
                IResultObject returnValue = objectColl.ExecuteMethod("DeleteMemberShipRule", queryRuleParameters);
            }
            catch (Exception err)
            {
                throw new Exception("Failed. Error: " + err.InnerException.Message);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Starts a DownloadCurrentPolicy client operation for every member of the collection.
        /// Failures are logged and not thrown, so callers cannot tell whether the operation
        /// started.
        /// </summary>
        public void InitiatePolicyDownload(string collectionID)
        {
            Connection c = new Connection(servername);

            try
            {
                //Connect to ConfigMgr
                c.Connect();

                Dictionary<string, object> paramsDict = new Dictionary<string, object>();
                // The operation type is passed as the integer value of the ClientOperationType
                // enum.
                paramsDict.Add("Type", (int)ClientOperationType.DownloadCurrentPolicy);
                paramsDict.Add("TargetCollectionID", collectionID);
                
                IResultObject actionResult = c.WqlConnection.ExecuteMethod("SMS_ClientOperation", "InitiateClientOperation", paramsDict);
                // If we have an action result, means that we can do something with it later if it makes sense, for now, we dont so we do nothing
            }
            catch (Exception err)
            {
                Logging.AddNew(Core.LogType.Distribution, "Error in Collection.InitiatePolicyDownload. Error: " + err.Message, LogLevel.Error);
            }
            finally
            {
                c.Dispose();
            }
        }


        public void InitiatePolicyDownload(string collectionID, string resourceID)
        {
            Connection c = new Connection(servername);

            try
            {
                //Connect to ConfigMgr
                c.Connect();
               
                Dictionary<string, object> paramsDict = new Dictionary<string, object>();
                // Narrows the operation to a single resource ID, passed as a one-element string
                // array.
                string[] resourceIDAsArray = new string[] { resourceID };

                paramsDict.Add("Type", (int)ClientOperationType.DownloadCurrentPolicy);
                paramsDict.Add("TargetCollectionID", collectionID);
                paramsDict.Add("TargetResourceIDs", resourceIDAsArray);

                IResultObject actionResult = c.WqlConnection.ExecuteMethod("SMS_ClientOperation", "InitiateClientOperation", paramsDict);
                // If we have an action result, means that we can do something with it later if it makes sense, for now, we dont so we do nothing
            }
            catch (Exception err)
            {
                Logging.AddNew(Core.LogType.Distribution, "Error in Collection.InitiatePolicyDownload. Error: " + err.Message, LogLevel.Error);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Initiate an InitiateClientOperation event on a collection and a list of device based on their resourceIDs
        /// </summary>
        public void InitiatePolicyDownload(string collectionID, HashSet<string> resourceIDs)
        {
            Connection c = new Connection(servername);

            try
            {
                //Connect to ConfigMgr
                c.Connect();

                Dictionary<string, object> paramsDict = new Dictionary<string, object>();
                // The preallocated array is replaced by ToArray. The IDs follow the set's
                // enumeration order, and an empty set sends an empty array.
                string[] resourceIDAsArray = new string[resourceIDs.Count];
                resourceIDAsArray = resourceIDs.ToArray();

                paramsDict.Add("Type", (int)ClientOperationType.DownloadCurrentPolicy);
                paramsDict.Add("TargetCollectionID", collectionID);
                paramsDict.Add("TargetResourceIDs", resourceIDAsArray);

                IResultObject actionResult = c.WqlConnection.ExecuteMethod("SMS_ClientOperation", "InitiateClientOperation", paramsDict);
                // If we have an action result, means that we can do something with it later if it makes sense, for now, we dont so we do nothing
            }
            catch (Exception err)
            {
                Logging.AddNew(Core.LogType.Distribution, "Error in Collection.InitiatePolicyDownload. Error: " + err.Message, LogLevel.Error);
            }
            finally
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Is the collection built-in, or it was created by the administrator?
        /// </summary>
        public bool IsBuiltIn(string collectionID)
        {
            // Reads IsBuiltIn for the collection. It returns false when the collection is not
            // found or the query fails.
            Connection c = new Connection(servername);
            try
            {
                c.Connect();
                bool isBuiltIn = false;
                string wqlQuery = "SELECT IsBuiltIn from SMS_Collection WHERE CollectionID = '" + EscapeWql(collectionID) + "'";
                IResultObject result = c.WqlConnection.QueryProcessor.ExecuteQuery(wqlQuery);
                foreach (IResultObject obj in result)
                {
                    isBuiltIn = obj["IsBuiltIn"].BooleanValue;
                }

                return isBuiltIn;
            }
            catch
            {
                return false;
            }
            finally
            {
                c.Dispose();
            }
        }



        /// <param name="monitorAfter">UTC</param>
        public bool WaitForCollectionMembershipUpdate(string collectionId, DateTimeOffset monitorAfter, int timeOutSeconds)
        {
            // Polls the last membership change time about once a second until it is later than
            // monitorAfter, and returns true when it is. The deadline is monitorAfter plus
            // timeOutSeconds, not the time of the call. For example, with monitorAfter 10:00:00
            // UTC and 60 seconds, polling stops after 10:01:00. A call made after the deadline
            // still checks once.
            Connection c = new Connection(servername);
            try
            {
                c.Connect();
                do
                {
                    // Each poll goes through GetCollectionLastMembershipUpdateTime, which opens
                    // its own connection. A missing collection yields MinValue and never ends the
                    // wait early.
                    DateTime lastUpdate = GetCollectionLastMembershipUpdateTime(collectionId);
                    // monitorAfter.DateTime takes the clock time without converting the offset, so
                    // the comparison holds only when both values use UTC.
                    if (lastUpdate > monitorAfter.DateTime)
                    {
                        //collection was updated, proceed.
                        return true;
                    }

                    // check every second
                    System.Threading.Thread.Sleep(1000);
                    
                } while (DateTimeOffset.UtcNow < monitorAfter.AddSeconds(timeOutSeconds));

                // timed out
                return false;
            }
            catch (Exception err)
            {
                // Errors are logged and reported as false, which is the same result as a timeout.
                Logging.AddNew(Core.LogType.Distribution, "Error in Collection.WaitForCollectionMembershipUpdate. Error: " + err.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                c.Dispose();
            }
        }
    }
}
