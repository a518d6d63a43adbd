namespace Thorlabs.SpectraData.Exchange
{

    /// <summary>
    /// Handler for SimpleCollectionChanged; sender is the object whose collection changed, and e
    /// carries the change details.
    /// </summary>
    public delegate void SimpleCollectionChangedEventHandler(object sender, SimpleCollectionChangedEventArgs e);


    /// <summary>
    /// Call a hook at time when any particular data set is changed
    /// </summary>
    public interface INotifySimpleCollectionChanged
    {
        /// <summary>
        /// Occurs immediately when provided collection is changed by either UI or a thread AS WELL AS
        /// when the closest module processes them synchronously or asynchronously depending on Application.UseSynchronousEvents setting.
        /// </summary>
        event SimpleCollectionChangedEventHandler SimpleCollectionChanged;

    }

}
