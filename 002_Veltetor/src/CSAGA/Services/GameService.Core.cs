/*
 * The service's clock (the server's time, measured from when the login was sent, so that it does
 * not run behind the server's) and the device's own store
 * for local objects; a local object's backup goes to the server.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService
    {
        private const string LocalKeyPrefix = "Local";

        private double timeDiff;

        public DateTime CurrentTime
        {
            get { return DateTime.Now.AddSeconds(timeDiff); }
        }

        internal void Load(LocalKey key, SerializableObject obj)
        {
            obj.DeSerialize(provider.LoadString(LocalKeyPrefix + (int)key));
        }

        internal void Save(LocalKey key, SerializableObject obj)
        {
            provider.SaveLocalData(LocalKeyPrefix + (int)key, obj.Serialize());
        }

        internal void Backup(SerializableObject obj, Backup backup)
        {
            List<ISyncData> list = new List<ISyncData>();
            list.Add(backup);
            SendCommand(new Commands.RestoreRequest() { List = list });
        }
    }
}
