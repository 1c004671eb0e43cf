/*
 * Defines sync kinds, a callback pairing an object with its sync data, and sync data serializable
 * both ways.
 */
namespace Veltetor
{
    public enum SyncType
    {
        Advance,
        Runtime,
        Delay
    }

    public delegate void SyncDelegate<T>(T obj, ISyncData data);

    public interface ISyncData:ISerializable, IDynamicSerializable
    {      
        SyncType Type
        {
            get;
        }
    }
}
