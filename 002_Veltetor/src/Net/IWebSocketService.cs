/*
 * Declares an interface with no members, so implementing it needs nothing.
 */
namespace Veltetor.Net
{
    public interface IWebSocketService
    {
    }
}
