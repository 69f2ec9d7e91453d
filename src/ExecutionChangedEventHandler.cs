namespace Telerik.Workflow
{
    /// <summary>
    /// Represents <see>ExecutionChanged</see> eventhandler
    /// </summary>
    public delegate void ExecutionChangedEventHandler(object sender, ExecutionChangedEventArgs e);
}
