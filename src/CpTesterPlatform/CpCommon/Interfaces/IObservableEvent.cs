namespace CpTesterPlatform.CpCommon.Interfaces
{
    /// <summary> Marks an event that observers of a station receive. </summary>
    public interface IObservableEvent
    {
    }
}
