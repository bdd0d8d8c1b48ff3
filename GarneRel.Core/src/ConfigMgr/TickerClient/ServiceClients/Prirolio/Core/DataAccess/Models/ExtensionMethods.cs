/*
 * Adds key lookups to the OData client's collection queries, so that a query over a whole entity
 * collection can be narrowed to a query for one entity of a known type. Each entity type has a
 * pair of ByKey overloads. One takes a dictionary of key names and values, formats it with
 * Serializer.GetKeyString and appends the result to the collection path with GetKeyPath. The other
 * wraps a single long in a one-entry dictionary under the name Id and then takes the same steps.
 * Every result is a typed Single query built on the source query's own DataServiceContext, and
 * CastToExtendedPlatformUser also retypes a single PlatformUser query as ExtendedPlatformUser. No
 * method keeps state, so the calls can be made in any order.
 */
using ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler;
using Microsoft.OData.Client;
using System.Collections.Generic;

namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models
{
	/// <summary>
	/// Holds only static extension methods and has no fields. Each result depends only on the
	/// source query and the arguments of that call, so one call never affects another.
	/// </summary>
	public static class ExtensionMethods
	{
		/// <summary>
		/// Looks up one PlatformUser from key names and values that the caller spells out, which
		/// also allows a key made of more than one part. The pairs are passed on as given, so their
		/// names and value types must match the key of this entity.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUser> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// The calls run from the inside out. GetKeyString turns the dictionary into an OData
			// key segment using the context. GetKeyPath appends that segment to the path of
			// source, and the constructor wraps the path together with the same context. The key
			// string is built during this call, so changing the dictionary afterwards does not
			// alter the returned query.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Shortcut for a single numeric key. An int converts implicitly to long but not to a
		/// Dictionary, so a call such as ByKey(7) binds to this overload rather than to the one
		/// above.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUser> source, long id)
		{
			// Wraps the id in a one-entry dictionary under the fixed name Id, so both overloads
			// share the same formatting path. For id 7 the dictionary is { Id: 7 }, with 7 boxed
			// as a long, and a fresh dictionary is made on every call.
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Only a query object is built here. Nothing is sent to the service until the returned
			// query is executed, for example by asking it for its value.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Mirrors the PlatformUser overload but starts from an ExtendedPlatformUser collection.
		/// Overload resolution follows the element type of the source query, so the result is typed
		/// as ExtendedPlatformUserSingle.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUserSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUser> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// The returned query reuses source.Context instead of a new context, so the base
			// address and settings of that context apply when the request runs.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUserSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric-id overload for ExtendedPlatformUser. It assumes the key is a single property
		/// named Id.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUserSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUser> source, long id)
		{
			// Only the key name and the id go into the dictionary. The collection and the entity
			// type come from source, so the same id under a different collection gives a different
			// path.
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// The wrapper can still be composed further before it is executed, because it is built
			// on a plain path and not on a fetched entity.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUserSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
		
		/// <summary>
		/// Retypes a query for one PlatformUser as a query for the same resource seen as
		/// ExtendedPlatformUser, without fetching anything first. It works only on a single-entity
		/// query, such as the one ByKey returns for a PlatformUser collection.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUserSingle CastToExtendedPlatformUser(this global::Microsoft.OData.Client.DataServiceQuerySingle<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUser> source)
		{
			// CastTo appends a type-cast segment naming ExtendedPlatformUser to the single-entity
			// path, so any request built from the result addresses the resource as that type.
			global::Microsoft.OData.Client.DataServiceQuerySingle<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUser> query = source.CastTo<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUser>();
			// GetPath with null adds no further segment and returns the path of the cast query as
			// it stands. That path is then rewrapped in ExtendedPlatformUserSingle on the context
			// of source, so the caller gets the named wrapper type instead of the generic
			// DataServiceQuerySingle.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedPlatformUserSingle(source.Context, query.GetPath(null));
		}

		/// <summary>
		/// Dictionary overload for AuthenticationFilterToAuthenticationRole. It fits cases where
		/// the key is only known at run time as named values, since any number of pairs can be
		/// passed.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRole> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// Worked case: keys { Id: 3L } build the same path as ByKey(3) below, because the
			// numeric overload creates exactly that dictionary before taking the same steps.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for AuthenticationFilterToAuthenticationRole. The method does no check
		/// of its own on the value, so zero or negative ids are handed to the key formatting
		/// unchanged.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRole> source, long id)
		{
			// The key name Id is written into the code here, as it is in every numeric overload of
			// this class.
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Each call builds a new wrapper object, even for an id used before, because nothing
			// is cached between calls.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationFilterToAuthenticationRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
				/// <summary>
				/// Key lookup for AuthenticationRole from named key values. Like the other
				/// dictionary overloads, it leaves the formatting of each value entirely to
				/// GetKeyString.
				/// </summary>
				public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRole> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// The key segment goes after the path that source already carries, so the collection
			// named by source stays in front of it.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for AuthenticationRole. The caller passes only the value, for example
		/// ByKey(12L), and the method supplies the key name.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRole> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Two calls with the same id build two separate wrappers over equal paths on the same
			// context.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthenticationRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for ApplyEntityAuthorizationFilter. The method keeps only the path
		/// string made from the dictionary, so the dictionary stays the caller's to reuse or
		/// change.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilterSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilter> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilterSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ApplyEntityAuthorizationFilter, built the same way as every other
		/// long-id overload in this class.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilterSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilter> source, long id)
		{
			// Worked case: id 5 gives the one-pair dictionary { Id: 5L }, which GetKeyString turns
			// into the key segment appended to the collection path.
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ApplyEntityAuthorizationFilterSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Key lookup for CpexMigrationHistory from named key values.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistorySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistory> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// As in each ByKey here, source supplies both the context and the base path, so the
			// result addresses the same service as source.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistorySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for CpexMigrationHistory, for the case where its key is the single long
		/// property Id.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistorySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistory> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// The result is typed as CpexMigrationHistorySingle and can be executed or composed
			// further by the caller.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.CpexMigrationHistorySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for EntityAuditPropertyMetaData. A key with several parts is
		/// expressed as several pairs in the one dictionary, for example { A: 1L, B: 2L }.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaDataSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaData> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// Because source is an extension-method receiver, a null source is allowed by the
			// language. Reading source.Context, the first constructor argument, then throws
			// NullReferenceException before any key is formatted.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaDataSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for EntityAuditPropertyMetaData.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaDataSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaData> source, long id)
		{
			// Building a dictionary even for one value lets this overload reuse GetKeyString, so
			// numeric and named keys are formatted by the same code.
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditPropertyMetaDataSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
				/// <summary>
				/// Dictionary overload for EntityAuditTypeMetaData, with the same steps as the
				/// other dictionary overloads.
				/// </summary>
				public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaDataSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaData> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// GetKeyString receives the context together with the keys, so how values are written
			// into the segment is decided by the context and not by this method.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaDataSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for EntityAuditTypeMetaData.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaDataSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaData> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// The path passed to the constructor already holds the key, so the wrapper needs no
			// key of its own.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditTypeMetaDataSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for EntityAuditDetail.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetailSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetail> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			// Nothing here checks that the entity exists. A key with no match only shows up when
			// the returned query is executed.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetailSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for EntityAuditDetail. Passing an int such as 9 widens it to 9L before
		/// the dictionary is built.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetailSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetail> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Returns a new EntityAuditDetailSingle over the composed path and the context of
			// source.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditDetailSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for EntityAuditItem.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItemSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItem> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItemSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for EntityAuditItem, keyed under the name Id.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItemSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItem> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// This gives the same result as the dictionary overload above called with { Id: id }.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.EntityAuditItemSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for ExtendedEntityAttribute.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttributeSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttribute> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttributeSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ExtendedEntityAttribute.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttributeSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttribute> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Only the returned type differs from the neighbouring overloads; the steps used to
			// build the path are the same.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityAttributeSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
				/// <summary>
				/// Dictionary overload for ExtendedEntityProperty.
				/// </summary>
				public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityPropertySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityProperty> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityPropertySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ExtendedEntityProperty.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityPropertySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityProperty> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// The wrapper shares the context of source, so a query built here and one built from
			// another collection of that context run against the same service.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntityPropertySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
		
		/// <summary>
		/// Dictionary overload for ExtendedEntity.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntitySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntity> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntitySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ExtendedEntity. The full range of long is accepted as is.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntitySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntity> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Wraps the composed path in ExtendedEntitySingle; execution is left to the caller.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtendedEntitySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
				/// <summary>
				/// Dictionary overload for ExtensionGallery.
				/// </summary>
				public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallerySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallery> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallerySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ExtensionGallery.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallerySingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallery> source, long id)
		{
			// Worked case: id 40 gives { Id: 40L }, which is then formatted and appended exactly
			// as in the dictionary overload.
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ExtensionGallerySingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for FullTextIndexDefinition.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinitionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinition> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinitionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for FullTextIndexDefinition.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinitionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinition> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// The path is fixed once the wrapper is created, so later changes to source do not
			// reach this result.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextIndexDefinitionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for FullTextPropertyDefinition.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinitionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinition> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinitionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for FullTextPropertyDefinition.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinitionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinition> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.FullTextPropertyDefinitionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for KnownExtensionGalleryItem.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItemSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItem> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItemSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for KnownExtensionGalleryItem.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItemSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItem> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Returns a KnownExtensionGalleryItemSingle on the context of source.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownExtensionGalleryItemSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for KnownProviderRole.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRole> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for KnownProviderRole.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRole> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.KnownProviderRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for PlatformExtension.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtension> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for PlatformExtension.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtension> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// As elsewhere, building this wrapper sends no request.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for PlatformExtensionDll.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDllSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDll> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDllSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for PlatformExtensionDll.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDllSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDll> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionDllSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for PlatformExtensionResource.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResourceSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResource> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResourceSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for PlatformExtensionResource.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResourceSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResource> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformExtensionResourceSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for AuthToken.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthTokenSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthToken> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthTokenSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for AuthToken.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthTokenSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthToken> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Returns an AuthTokenSingle whose path ends in the key segment for id.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.AuthTokenSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for BinaryData.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryDataSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryData> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryDataSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for BinaryData.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryDataSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryData> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.BinaryDataSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for PlatformUserRole.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRole> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for PlatformUserRole.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRoleSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRole> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.PlatformUserRoleSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for ProcessWorkerInstance.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstanceSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstance> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstanceSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ProcessWorkerInstance.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstanceSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstance> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProcessWorkerInstanceSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for ProviderRoleToApplicationRoleMap.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMapSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMap> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMapSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ProviderRoleToApplicationRoleMap.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMapSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMap> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ProviderRoleToApplicationRoleMapSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for RegisteredApiConnectionToken.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionTokenSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionToken> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionTokenSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for RegisteredApiConnectionToken.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionTokenSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionToken> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RegisteredApiConnectionTokenSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for RemotePlatformConnection.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnectionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnection> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnectionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for RemotePlatformConnection.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnectionSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnection> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.RemotePlatformConnectionSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for SystemSetting.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSettingSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSetting> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSettingSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for SystemSetting.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSettingSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSetting> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.SystemSettingSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for DisabledSecurityDescriptor.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptorSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptor> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptorSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for DisabledSecurityDescriptor.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptorSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptor> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.DisabledSecurityDescriptorSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for Localization.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.LocalizationSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.Localization> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.LocalizationSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for Localization.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.LocalizationSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.Localization> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.LocalizationSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for ResourceOverride.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverrideSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverride> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverrideSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for ResourceOverride.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverrideSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverride> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.ResourceOverrideSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}

		/// <summary>
		/// Dictionary overload for UserLogin.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLoginSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLogin> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLoginSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for UserLogin.
		/// </summary>
		public static ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLoginSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLogin> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserLoginSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
				/// <summary>
				/// Dictionary overload for UserSetting, the last entity pair in this class, built
				/// like all the others.
				/// </summary>
				public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSettingSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSetting> source, global::System.Collections.Generic.Dictionary<string, object> keys)
		{
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSettingSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
		}
		
		/// <summary>
		/// Numeric overload for UserSetting. It wraps id under the name Id and then takes the same
		/// steps as the dictionary overload above.
		/// </summary>
		public static global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSettingSingle ByKey(this global::Microsoft.OData.Client.DataServiceQuery<global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSetting> source, long id)
		{
			global::System.Collections.Generic.Dictionary<string, object> keyDictionary = new global::System.Collections.Generic.Dictionary<string, object>{{ "Id", id } };
			// Returns a UserSettingSingle over the composed path, on the same context as source.
			return new global::ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.UserSettingSingle(source.Context, source.GetKeyPath(global::Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keyDictionary)));
		}
				
	}
}
