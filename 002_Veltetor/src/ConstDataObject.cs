/*
 * Abstract base class giving every derived data object an int n_ID field.
 */
namespace Veltetor
{
    public abstract class ConstDataObject
    {
        public int n_ID;
    }
}
