/*
 * A generation run, polled through Update until Done; Progress is a fraction.
 */
namespace Shards.Environment
{
    public interface IGenerationProgress
    {
        void Update();

        bool Done { get; }
        string Message { get; }
        float Progress { get; }
    }
}
