/*
 * One subject of a cooperative mission: its CoMission row and the progress made on it.
 */
namespace Veltetor.CSAGA.Internal
{
    public class MissionSubjectObj : ISerializable
    {
        public int ID;
        public int Progress;

        public void Serialize(IOutput output)
        {
            output.Write(ID);
            output.Write(Progress);
        }

        public void DeSerialize(IInput input)
        {
            ID = input.ReadInt32();
            Progress = input.ReadInt32();
        }
    }
}
