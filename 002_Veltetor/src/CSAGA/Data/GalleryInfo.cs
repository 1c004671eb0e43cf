/*
 * Stores unlocked gallery card IDs as a locally saved object. Add ignores duplicates and sets the
 * new-data flag. When the flag is set, TriggerEvent sends a SyncRequest, clears the flag and saves
 * locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Veltetor.CSAGA;
using static Veltetor.CSAGA.Commands.Gallery;
using Veltetor.CSAGA.Services;

namespace Veltetor.CSAGA.Data
{
    public class GalleryInfo : LocalObject<GalleryInfo>, IEventTrigger
    {
        #region Constructors

        public GalleryInfo()
            : base()
        { }

        #endregion Constructors

        public List<int> List = new List<int>();

        public bool HasNewData { get; private set; }
        internal override LocalKey LocalKey
        {
            get { return LocalKey.GalleryInfo; }
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(List);
        }

        /// <summary>
        /// Only the list is stored, so HasNewData stays false after a load.
        /// </summary>
        protected override void DeSerialize(IInput input)
        {
            List = input.ReadInt32List();
        }

        internal void Add(int cardId)
        {
            if (List.Contains(cardId))
                return;
            List.Add(cardId);
            HasNewData = true;
        }

        public void TriggerEvent()
        {
            if (!HasNewData)
                return;
            // Only the count is sent and not the IDs; three unlocked cards give Count = 3.
            Global.Service.SendCommand(new SyncRequest() { Count = List.Count });
            HasNewData = false;
            Save();
        }
    }
}
