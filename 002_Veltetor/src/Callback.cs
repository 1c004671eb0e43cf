/*
 * Declares a parameterless void callback type shared across the library.
 */
namespace Veltetor
{
    public delegate void Callback();
}
