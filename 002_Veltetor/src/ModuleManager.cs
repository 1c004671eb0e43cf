/*
 * An empty class with no fields, methods or behavior here.
 */
namespace Veltetor
{
    public class ModuleManager
    {
    }
}
