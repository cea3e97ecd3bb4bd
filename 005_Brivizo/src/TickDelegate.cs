/*
 * Declares a void callback signature that receives a Resumable instance.
 */
namespace Brivizo
{
    public delegate void TickDelegate(Resumable resumable);
}
