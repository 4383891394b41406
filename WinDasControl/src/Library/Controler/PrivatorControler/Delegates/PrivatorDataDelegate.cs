/*
 * Declares a callback signature that receives one PrivatorData value.
 */
namespace WinDasControl.PrivatorControler
{
    public delegate void PrivatorDataDelegate(PrivatorData data);
}
