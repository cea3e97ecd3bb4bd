/*
 * Declares a void callback signature that receives a DonkeyVM instance.
 */
namespace Brivizo.Scripting
{
    public delegate void DonkeyLoadDelegate(DonkeyVM donkey);
}
