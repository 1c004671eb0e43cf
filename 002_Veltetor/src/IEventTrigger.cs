/*
 * Single-method contract for objects that fire an event through TriggerEvent.
 */
namespace Veltetor
{
    public interface IEventTrigger
    {
        void TriggerEvent();
    }
}
