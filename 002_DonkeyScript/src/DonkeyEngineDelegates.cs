/*
 * Callback types: one takes a DonkeyEngine, the other any number of objects.
 */
namespace DonkeyScript
{
    public delegate void DonkeyEngineCloseHandler(DonkeyEngine donkey);
    public delegate void DonkeyOutputDelegate(params object[] args);
}
