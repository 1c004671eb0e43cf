/*
 * Declares the EventResult enum and a callback carrying one drop id.
 */
namespace Veltetor.CSAGA
{
    public enum EventResult
    {
        None,
        Kizuna,
        Gift,
        Quest
    }

	public delegate void DailyInfoDelegate(int dropId);
}
