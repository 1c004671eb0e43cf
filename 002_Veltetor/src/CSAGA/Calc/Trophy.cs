/*
 * Calculator subclass whose constructor and static Setup both do nothing.
 */
namespace Veltetor.CSAGA.Calc
{
    public class Trophy : Calculator
    {
        public Trophy()
        { }

        public static void Setup()
        { }
    }
}
