/*
 * Setup has no body, so the Daily step of Calculator.Initialize builds no state.
 */
namespace Veltetor.CSAGA.Calc
{
    public class Daily : Calculator
    {
        public Daily()
        { }

        public static void Setup()
        { }
    }
}
