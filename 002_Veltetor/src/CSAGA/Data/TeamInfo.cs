/*
 * The player's teams and the selected one, kept locally. Changes are collected and announced
 * through OnChange; ApplyChange then saves them and backs them up on the server.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    public class TeamInfo : LocalObject<TeamInfo>
    {
        private List<Team> list = new List<Team>();
        private bool isChanged;

        public event Action OnChange;

        internal override LocalKey LocalKey
        {
            get { return LocalKey.TeamInfo; }
        }

        protected override int ServerKey
        {
            get { return (int)LocalKey; }
        }

        public int Selection { get; private set; }

        public int Count
        {
            get { return list.Count; }
        }

        public Team this[int index]
        {
            get { return list[index]; }
        }

        public Team Current
        {
            get { return list.Count > 0 ? list[Selection] : null; }
        }

        /// <summary>
        /// Makes sure count teams of size places exist, keeping what is there.
        /// </summary>
        internal void Setup(int count, int size)
        {
            while (list.Count < count)
            {
                list.Add(new Team());
            }
            foreach (Team team in list)
            {
                while (team.Members.Count < size)
                {
                    team.Members.Add(Serial.Empty);
                }
            }
        }

        internal void Select(int index)
        {
            if (Selection == index)
            {
                return;
            }
            Selection = index;
            Changed();
        }

        internal void Update(int index, int member, Serial serial)
        {
            list[index].Members[member] = serial;
            Changed();
        }

        internal void Update(int index, List<Serial> members)
        {
            List<Serial> current = list[index].Members;
            for (int i = 0; i < current.Count; ++i)
            {
                current[i] = i < members.Count ? members[i] : Serial.Empty;
            }
            Changed();
        }

        /// <summary>
        /// Saves and backs up the changes made since the last call; nothing happens without one.
        /// </summary>
        public void ApplyChange()
        {
            if (!isChanged)
            {
                return;
            }
            isChanged = false;
            Save();
            Sync();
        }

        private void Changed()
        {
            isChanged = true;
            if (OnChange != null)
            {
                OnChange();
            }
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(Selection);
            output.Write(list);
        }

        protected override void DeSerialize(IInput input)
        {
            Selection = input.ReadInt32();
            list = input.ReadList<Team>();
        }
    }
}
