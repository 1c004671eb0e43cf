/*
 * Calculator subclass whose constructor and static Setup both do nothing.
 */
namespace Veltetor.CSAGA.Calc
{
    public class Skill : Calculator
    {
        public Skill()
        { }

        public static void Setup()
        { }
    }
}
