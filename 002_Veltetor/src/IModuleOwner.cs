/*
 * Contract for an owner that is initialized with a ModuleManager.
 */
namespace Veltetor
{
    public interface IModuleOwner
    {
        void Initialize(ModuleManager manager);
    }
}
