/*
 * Holds one cooperative mission record (serial, subjects, claim state, begin time, progress and
 * points) and writes it to or reads it from the IOutput/IInput stream. DeSerialize reads fields in
 * exactly the order Serialize writes them, so a change to one must be mirrored in the other.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Internal
{
    public class CooperationMissionObj<T, U> : ISerializable where T : MissionSubjectObj, new() where U : MissionStateObj, new()
    {
        #region Public Fields

        public long Serial;
        public List<T> Subjects;
        public U State;
        public DateTime BeginTime;
        public int Progress;
        public int Point;

        #endregion Public Fields

        #region Public Methods

        public void Serialize(IOutput output)
        {
            output.Write(Serial);
            output.Write(Subjects);
            output.Write(State);
            output.Write(BeginTime);
            output.Write(Progress);
            output.Write(Point);
        }

        /// <summary>
        /// Virtual so subclasses can patch fields after the base read.
        /// </summary>
        public virtual void DeSerialize(IInput input)
        {
            Serial = input.ReadInt64();
            Subjects = input.ReadList<T>();
            State = input.Read<U>();
            BeginTime = input.ReadDateTime();
            Progress = input.ReadInt32();
            Point = input.ReadInt32();
        }

        #endregion Public Methods
    }
}
