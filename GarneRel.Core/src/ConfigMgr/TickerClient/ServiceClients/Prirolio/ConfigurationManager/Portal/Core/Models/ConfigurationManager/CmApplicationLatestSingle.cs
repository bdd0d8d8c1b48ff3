namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.ConfigurationManager.Portal.Core.Models.ConfigurationManager {
    #pragma warning disable 1591

    /// <summary>
    /// Class to represent the query root of CmApplicationLatest for single item retrieval
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("CmApplicationLatestSingle")]
    public class CmApplicationLatestSingle : Microsoft.OData.Client.DataServiceQuerySingle<CmApplicationLatest> {
        /// <summary>
        /// Built on first access and cached, so every read of SDMPackageLocalizedData returns the
        /// same query object.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private Microsoft.OData.Client.DataServiceQuery<CmSDMPackageLocalizedData> _SDMPackageLocalizedData;

        /// <summary>
        /// Initializes a new DataServiceQuerySingle&lt;CmApplicationLatest&gt; instance.
        /// </summary>
        /// <param name="context">The DataServiceContext to use.</param>
        /// <param name="path">The path for the query.</param>
        public CmApplicationLatestSingle(Microsoft.OData.Client.DataServiceContext context, string path) : 
                base(context, path) {
        }

        /// <summary>
        /// Initializes a new DataServiceQuerySingle&lt;CmApplicationLatest&gt; instance.
        /// </summary>
        /// <param name="context">The DataServiceContext to use.</param>
        /// <param name="path">The path for the query.</param>
        /// <param name="isComposable">Specifies whether the query is composable.</param>
        public CmApplicationLatestSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable) : 
                base(context, path, isComposable) {
        }

        /// <summary>
        /// Initializes a new DataServiceQuerySingle&lt;CmApplicationLatest&gt; instance.
        /// </summary>
        /// <param name="query">The original query.</param>
        public CmApplicationLatestSingle(Microsoft.OData.Client.DataServiceQuerySingle<CmApplicationLatest> query) : 
                base(query) {
        }

        /// <summary>
        /// There are no comments for Property SDMPackageLocalizedData in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("SDMPackageLocalizedData")]
        public Microsoft.OData.Client.DataServiceQuery<CmSDMPackageLocalizedData> SDMPackageLocalizedData {
            get {
                // Navigation from a non-composable function result is refused before any path is
                // built or cached.
                if ((this.IsComposable == false)) {
                    throw new global::System.NotSupportedException("The previous function is not composable.");
                }
                if ((this._SDMPackageLocalizedData == null)) {
                    // Unlike the single-entity navigations, this yields a query over many
                    // CmSDMPackageLocalizedData items. CreateQuery only builds it; no request is
                    // sent until it is enumerated or executed.
                    this._SDMPackageLocalizedData = this.Context.CreateQuery<CmSDMPackageLocalizedData>(this.GetPath("SDMPackageLocalizedData"));
                }
                return this._SDMPackageLocalizedData;
            }
        }
    }

    #pragma warning restore 1591
}
