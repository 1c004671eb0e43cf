/*
 * Contract yielding successive int results from Next, plus a Jackpot flag.
 */
namespace Veltetor
{
    public interface IGachaMachine
    {
        int Next();
        bool Jackpot
        {
            get;
        }
    }
}
