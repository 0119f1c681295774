/*
 * Declares a contract that returns data, as a string, for a type name.
 */
namespace RstHsaMwRpcClientInterface
{
    public interface IRstDataSource
    {
        string GetData(string typeName);
    }
}
