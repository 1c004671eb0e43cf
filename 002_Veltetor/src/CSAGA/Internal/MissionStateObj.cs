/*
 * Exposes a mission's claimed flag through index 0 of the inherited ComplexI32 indexer.
 */
namespace Veltetor.CSAGA.Internal
{
    public class MissionStateObj : ComplexI32
    {
        public bool IsClaimed
        {
            get { return this[0]; }
            set { this[0] = value; }
        }
    }
}
