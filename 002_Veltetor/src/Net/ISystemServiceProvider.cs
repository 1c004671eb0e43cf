/*
 * Declares platform services: an HTTP provider, string storage by key, logging with a priority,
 * and two identifier strings.
 */
namespace Veltetor.Net
{
    public interface ISystemServiceProvider
    {
        IHttpServiceProvider GetHttpServiceProvider();

        void SaveLocalData(string key, string value);

        string LoadString(string key);

        void ShowLog(int priority, string log);

        string UUID { get; }

        string DeviceID { get; }
    }
}
