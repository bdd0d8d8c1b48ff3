/*
 * Represents a query that resolves to one CmDeploymentType and lets callers navigate from it to
 * its SDMPackageLocalizedData collection. The navigation property builds the child query on this
 * query's DataServiceContext and stores it in a private field, so repeated reads return the same
 * query object.
 */
namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager
{
    [Microsoft.OData.Client.OriginalNameAttribute("CmDeploymentTypeSingle")]
    public class CmDeploymentTypeSingle : Microsoft.OData.Client.DataServiceQuerySingle<CmDeploymentType>
    {
        /// <summary>
        /// Initialize a new CmDeploymentTypeSingle object.
        /// </summary>
        public CmDeploymentTypeSingle(Microsoft.OData.Client.DataServiceContext context, string path)
            : base(context, path)
        {
        }
        /// <summary>
        /// Initialize a new CmDeploymentTypeSingle object.
        /// </summary>
        public CmDeploymentTypeSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable)
            : base(context, path, isComposable)
        {
        }
        /// <summary>
        /// Initialize a new CmDeploymentTypeSingle object.
        /// </summary>
        public CmDeploymentTypeSingle(Microsoft.OData.Client.DataServiceQuerySingle<CmDeploymentType> query)
            : base(query)
        {
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("SDMPackageLocalizedData")]
        public Microsoft.OData.Client.DataServiceQuery<CmSDMPackageLocalizedData> SDMPackageLocalizedData
        {
            get
            {
                // The composability check runs before the cached field is read, so a
                // non-composable query throws on every access and never caches a child query.
                if ((this.IsComposable == false))
                {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if ((this._SDMPackageLocalizedData == null))
                {
                    // GetPath extends this query's path with the navigation segment, so the child
                    // query targets the related collection of this one entity.
                    this._SDMPackageLocalizedData = this.Context.CreateQuery<CmSDMPackageLocalizedData>(GetPath("SDMPackageLocalizedData"));
                }
                return this._SDMPackageLocalizedData;
            }
        }
        /// <summary>
        /// Null until the first successful read of the property. It is never reset afterwards.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private Microsoft.OData.Client.DataServiceQuery<CmSDMPackageLocalizedData> _SDMPackageLocalizedData;
    }
}
