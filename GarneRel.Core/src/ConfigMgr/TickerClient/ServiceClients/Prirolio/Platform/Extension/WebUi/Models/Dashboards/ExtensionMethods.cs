/*
 * Extension methods turn dashboard entity-set queries and single-entity queries into typed
 * single-entity wrappers, working only by building OData request paths on the client. Each ByKey
 * pair serializes a key dictionary into a key segment using the source's context and appends it to
 * the set's path. The Int64 overload builds a one-entry dictionary named Id and follows the same
 * route. Each CastTo method adds a derived-type segment to a single-entity query and wraps the
 * resulting path, so the caller gains that type's navigation members. None of these methods sends
 * a request.
 */
using System;
using System.Collections.Generic;
using System.Linq.Dynamic;

namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.Platform.Extension.WebUi.Models.Dashboards
{
    /// <summary>
    /// The class is static so its methods bind as extensions on DataServiceQuery and
    /// DataServiceQuerySingle. C# picks the overload from the element type of the source query.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Accepts any key shape, including composite keys. The dictionary goes unchanged to
        /// Serializer.GetKeyString, which formats the values using the source context.
        /// </summary>
        public static DashboardItemBaseSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<DashboardItemBase> source, System.Collections.Generic.Dictionary<string, object> keys)
        {
            return new DashboardItemBaseSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
        }
        public static DashboardItemBaseSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<DashboardItemBase> source, System.Int64 id)
        {
            // The key property is fixed as Id, so this overload suits only types keyed by a single
            // property of that name. For id 42 the dictionary is {Id: 42}, and the resulting path
            // is the set's path keyed by 42.
            System.Collections.Generic.Dictionary<string, object> __key__ = new System.Collections.Generic.Dictionary<string, object> { { "Id", id} };
            // The result shares source.Context, so later execution and change tracking use the
            // same client as the set query.
            return new DashboardItemBaseSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, __key__)));
        }
        
        /// <summary>
        /// CardBase mirrors the DashboardItemBase overloads and wraps the keyed path in
        /// CardBaseSingle.
        /// </summary>
        public static CardBaseSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<CardBase> source, System.Collections.Generic.Dictionary<string, object> keys)
        {
            return new CardBaseSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
        }
        public static CardBaseSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<CardBase> source, System.Int64 id)
        {
            System.Collections.Generic.Dictionary<string, object> __key__ = new System.Collections.Generic.Dictionary<string, object> { { "Id", id} };
            return new CardBaseSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, __key__)));
        }
        
        /// <summary>
        /// Lets a DashboardItemBase query be treated as a card: CastTo adds the CardBase type
        /// segment. Nothing here checks that the addressed item really is a card; that shows only
        /// when the request runs.
        /// </summary>
        public static CardBaseSingle CastToCardBase(this Microsoft.OData.Client.DataServiceQuerySingle<DashboardItemBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<CardBase> query = source.CastTo<CardBase>();
        // GetPath(null) returns the cast query's path with no further segment, so the new wrapper
        // addresses exactly the cast entity.
        return new CardBaseSingle(source.Context, query.GetPath(null));
        }
        
        public static EntitySetCardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<EntitySetCard> source, System.Collections.Generic.Dictionary<string, object> keys)
        {
            return new EntitySetCardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
        }
        public static EntitySetCardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<EntitySetCard> source, System.Int64 id)
        {
            System.Collections.Generic.Dictionary<string, object> __key__ = new System.Collections.Generic.Dictionary<string, object> { { "Id", id} };
            return new EntitySetCardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, __key__)));
        }
        
        /// <summary>
        /// EntitySetCard can be reached from either level: this overload casts from a CardBase
        /// query and the next one casts directly from DashboardItemBase. Each adds only the
        /// EntitySetCard segment.
        /// </summary>
        public static EntitySetCardSingle CastToEntitySetCard(this Microsoft.OData.Client.DataServiceQuerySingle<CardBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<EntitySetCard> query = source.CastTo<EntitySetCard>();
        return new EntitySetCardSingle(source.Context, query.GetPath(null));
        }
        public static EntitySetCardSingle CastToEntitySetCard(this Microsoft.OData.Client.DataServiceQuerySingle<DashboardItemBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<EntitySetCard> query = source.CastTo<EntitySetCard>();
        return new EntitySetCardSingle(source.Context, query.GetPath(null));
        }
        
        public static EntityCardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<EntityCard> source, System.Collections.Generic.Dictionary<string, object> keys)
        {
            return new EntityCardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
        }
        public static EntityCardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<EntityCard> source, System.Int64 id)
        {
            System.Collections.Generic.Dictionary<string, object> __key__ = new System.Collections.Generic.Dictionary<string, object> { { "Id", id} };
            return new EntityCardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, __key__)));
        }
        
        /// <summary>
        /// EntityCard gets the same two cast entry points as EntitySetCard.
        /// </summary>
        public static EntityCardSingle CastToEntityCard(this Microsoft.OData.Client.DataServiceQuerySingle<CardBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<EntityCard> query = source.CastTo<EntityCard>();
        return new EntityCardSingle(source.Context, query.GetPath(null));
        }
        public static EntityCardSingle CastToEntityCard(this Microsoft.OData.Client.DataServiceQuerySingle<DashboardItemBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<EntityCard> query = source.CastTo<EntityCard>();
        return new EntityCardSingle(source.Context, query.GetPath(null));
        }
        
        
        /// <summary>
        /// FunctionCard has ByKey and two casts, built exactly like the other card types.
        /// </summary>
        public static FunctionCardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<FunctionCard> source, System.Collections.Generic.Dictionary<string, object> keys)
        {
            return new FunctionCardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
        }
        public static FunctionCardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<FunctionCard> source, System.Int64 id)
        {
            System.Collections.Generic.Dictionary<string, object> __key__ = new System.Collections.Generic.Dictionary<string, object> { { "Id", id} };
            return new FunctionCardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, __key__)));
        }
        
        public static FunctionCardSingle CastToFunctionCard(this Microsoft.OData.Client.DataServiceQuerySingle<CardBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<FunctionCard> query = source.CastTo<FunctionCard>();
        return new FunctionCardSingle(source.Context, query.GetPath(null));
        }
        public static FunctionCardSingle CastToFunctionCard(this Microsoft.OData.Client.DataServiceQuerySingle<DashboardItemBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<FunctionCard> query = source.CastTo<FunctionCard>();
        return new FunctionCardSingle(source.Context, query.GetPath(null));
        }

        /// <summary>
        /// Dashboards are looked up the same way, and the dictionary overload passes keys through
        /// untouched.
        /// </summary>
        public static DashboardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<Dashboard> source, System.Collections.Generic.Dictionary<string, object> keys)
        {
            return new DashboardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
        }
        public static DashboardSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<Dashboard> source, System.Int64 id)
        {
            System.Collections.Generic.Dictionary<string, object> __key__ = new System.Collections.Generic.Dictionary<string, object> { { "Id", id} };
            return new DashboardSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, __key__)));
        }
        
        /// <summary>
        /// Dashboard has a single cast, from DashboardItemBase; no CardBase overload is defined for
        /// it.
        /// </summary>
        public static DashboardSingle CastToDashboard(this Microsoft.OData.Client.DataServiceQuerySingle<DashboardItemBase> source)
        {
        Microsoft.OData.Client.DataServiceQuerySingle<Dashboard> query = source.CastTo<Dashboard>();
        return new DashboardSingle(source.Context, query.GetPath(null));
        }
        
        /// <summary>
        /// PinnedItem offers only lookup by key; no cast method here targets it.
        /// </summary>
        public static PinnedItemSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<PinnedItem> source, System.Collections.Generic.Dictionary<string, object> keys)
        {
            return new PinnedItemSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, keys)));
        }
        public static PinnedItemSingle ByKey(this Microsoft.OData.Client.DataServiceQuery<PinnedItem> source, System.Int64 id)
        {
            // As with every Int64 overload here, a type whose key is not named Id needs the
            // dictionary overload instead.
            System.Collections.Generic.Dictionary<string, object> __key__ = new System.Collections.Generic.Dictionary<string, object> { { "Id", id} };
            return new PinnedItemSingle(source.Context, source.GetKeyPath(Microsoft.OData.Client.Serializer.GetKeyString(source.Context, __key__)));
        }
    }
}
