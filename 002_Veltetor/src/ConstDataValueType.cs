/*
 * Lists the three value kinds, STRING, INTEGER and FLOAT, numbered 0 to 2.
 */
namespace Veltetor
{
    public enum ConstDataValueType
    {
        STRING,
        INTEGER,
        FLOAT
    }
}
