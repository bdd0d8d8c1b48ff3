namespace ConfigMgr.TickerClient.ServiceClients.Prirolio.Core.DataAccess.Models.WorkScheduler {
    using System;
    using Microsoft.OData.Client;
    using Microsoft.OData.Edm;
    
    
    /// <summary>
    /// There are no comments for ScheduleDefinitionSingle in the schema.
    /// </summary>
    /// <KeyProperties>
    /// Id
    /// </KeyProperties>
    [Microsoft.OData.Client.OriginalNameAttribute("ScheduleDefinitionSingle")]
    public class ScheduleDefinitionSingle : Microsoft.OData.Client.DataServiceQuerySingle<ScheduleDefinition>
    {
        /// <summary>
        /// Initialize a new ScheduleDefinitionSingle object.
        /// </summary>
        public ScheduleDefinitionSingle(Microsoft.OData.Client.DataServiceContext context, string path) : 
                base(context, path)
        {
        }
        
        /// <summary>
        /// Initialize a new ScheduleDefinitionSingle object.
        /// </summary>
        public ScheduleDefinitionSingle(Microsoft.OData.Client.DataServiceContext context, string path, bool isComposable) : 
                base(context, path, isComposable)
        {
        }
        
        /// <summary>
        /// Initialize a new ScheduleDefinitionSingle object.
        /// </summary>
        public ScheduleDefinitionSingle(Microsoft.OData.Client.DataServiceQuerySingle<ScheduleDefinition> query) : 
                base(query)
        {
        }
        
        /// <summary>
        /// This field holds the Task query after its first read, so later reads return the same
        /// object.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        private ScheduledTaskDefinitionSingle _Task;
        
        /// <summary>
        /// There are no comments for Task in the schema.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        [Microsoft.OData.Client.OriginalNameAttribute("Task")]
        public ScheduledTaskDefinitionSingle Task
        {
            get
            {
                // Task extends this query's path, which is allowed only when this query is
                // composable. Otherwise reading Task throws NotSupportedException.
                if ((this.IsComposable == false))
                {
                    throw new System.NotSupportedException("The previous function is not composable.");
                }
                // The Task query is built on the first read and reused afterwards, instead of a
                // new object being made on each access.
                if ((this._Task == null))
                {
                    // GetPath("Task") appends the navigation segment, so a schedule at .../X(5)
                    // gives a task path of .../X(5)/Task. The Task query shares this query's
                    // context.
                    this._Task = new ScheduledTaskDefinitionSingle(this.Context, this.GetPath("Task"));
                }
                return this._Task;
            }
        }
    }
}
