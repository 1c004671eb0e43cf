/*
 * Marker interface for values whose concrete type ListSerializeUtil writes alongside them.
 */
namespace Veltetor
{
    public interface IDynamicSerializable
    {
    }
}
