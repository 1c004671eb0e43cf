/*
 * Game service contract: sends commands, raises OnBusy with a bool, and triggers events.
 */
namespace Veltetor
{
    public interface IGameService : IEventTrigger
    {
        event System.Action<bool> OnBusy;

        void SendCommand(ICommand cmd);
    }
}
