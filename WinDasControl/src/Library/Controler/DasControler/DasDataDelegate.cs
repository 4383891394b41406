/*
 * Declares a callback signature that receives one DasData value.
 */
namespace WinDasControl.DasControler
{
    public delegate void DasDataDelegate(DasData data);
}
