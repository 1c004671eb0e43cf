/*
 * Declares a predicate over T and a lookup from an int id to T.
 */
namespace Veltetor
{
    public delegate bool Filter<T>(T obj);

    public delegate T Finder<T>(int id);
}
