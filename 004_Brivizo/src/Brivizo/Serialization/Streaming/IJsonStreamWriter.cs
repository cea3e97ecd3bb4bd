/*
 * Types passed to IJsonWriter.WriteStreamer must implement this single WriteJson method.
 */
namespace Brivizo.Serialization.Streaming
{
    public interface IJsonStreamWriter
    {
        void WriteJson(IJsonWriter writer);
    }
}
