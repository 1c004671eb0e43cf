/*
 * Declares ICommand as an empty interface with no required members.
 */
namespace Veltetor
{
    public interface ICommand
    {
    }
}
