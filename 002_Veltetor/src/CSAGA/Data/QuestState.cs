/*
 * One quest's record. Complex bit 0 is kept by the server; bits 1 and up mark the challenges
 * finished, so challenge i is bit i + 1.
 */
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class QuestState : QuestStateObj
    {
        public bool this[int index]
        {
            get { return Complex != null && Complex[index]; }
        }

        public bool IsChallegeFinish(int index)
        {
            return this[index + 1];
        }
    }
}
