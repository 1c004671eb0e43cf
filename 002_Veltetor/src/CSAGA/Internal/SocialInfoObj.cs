/*
 * Contact list container; subclasses choose the contact type.
 */
namespace Veltetor.CSAGA.Internal
{
    public class SocialInfoObj<T> : ListObj<T> where T : FellowObj, new()
    {
    }
}
