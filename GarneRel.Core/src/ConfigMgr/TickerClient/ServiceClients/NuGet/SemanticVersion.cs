namespace ConfigMgr.TickerClient.ServiceClients.NuGet
{
    /// <summary>
    /// Semantic version
    /// </summary>
    [Microsoft.OData.Client.OriginalNameAttribute("SemanticVersion")]
    public class SemanticVersion : global::System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="property">The property that value has changed.</param>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.OData.Client.Design.T4", "2.4.0")]
        protected virtual void OnPropertyChanged(string property)
        {
            // With no subscribers the event field is null, so the check skips raising it.
            if ((this.PropertyChanged != null))
            {
                // Handlers receive this instance as sender, plus the changed property's name
                // exactly as given by the caller.
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
