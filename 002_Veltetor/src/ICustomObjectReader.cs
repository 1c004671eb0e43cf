/*
 * Builds ConstDataObject instances from a BinaryReader, one named column per SetValue call.
 */
using System.IO;

namespace Veltetor
{
    public interface ICustomObjectReader
    {
        ConstDataObject CreateNewObj();
        bool SetValue(BinaryReader reader, string column);
        void Clear();
    }
}
