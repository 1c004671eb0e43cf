/*
 * Binds the generic cooperative mission to concrete subject and state types, and makes sure State
 * is set after reading.
 */
using System;

using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class CooperateMission : CooperationMissionObj<MissionSubejct, MissionState>
    {
        #region serialization

        override public void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            // If the read left State null, an empty MissionState is put in its place so later
            // IsClaimed access finds an object.
            if (State == null)
            {
                State = new MissionState();
            }
        }

        #endregion serialization
    }

    public class MissionSubejct : MissionSubjectObj
    {
        public long MissionID;
        public int Index;
    }

    public class MissionState : MissionStateObj
    {
    }
}
