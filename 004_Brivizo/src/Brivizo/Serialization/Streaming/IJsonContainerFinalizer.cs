/*
 * Declares separate finalize calls for objects and arrays, each taking a consumeToken flag.
 */
namespace Brivizo.Serialization.Streaming
{
    public interface IJsonContainerFinalizer
    {
        void FinalizeObject(bool consumeToken);
        void FinalizeArray(bool consumeToken);
    }
}
