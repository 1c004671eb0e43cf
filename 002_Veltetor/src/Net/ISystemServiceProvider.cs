using System;

namespace Veltetor.Net
{
    public interface ISystemServiceProvider
    {
        event Action<byte[]> OnReadEnd;

        IHttpServiceProvider GetHttpServiceProvider();

        IWebSocketService CreateWebSocketService();

        void CleanNotification();

        void AddNotification(string message, DateTime time, int number);

        void SaveLocalData(string key, string value);

        void SaveLocalData(string key, int value);

        void SaveLocalData(string key, float value);

        string LoadString(string key);

        int LoadInt(string key);

        float LoadFloat(string key);

        void ClearLocalData(string key);

        void ClearLocalData();

        void ShowLog(int priority, string log);

        string UUID { get; }

        string DeviceID { get; }

        string IAPName { get; }

        void Read(params string[] args);
    }
}
