/*
 * Five int error codes, CheckSumFail 0 through PrivatorObjectReadFail 4.
 */
namespace WinDasControl.PrivatorControler
{
    public enum SerialErrors : int
    {
        CheckSumFail = 0,
        LineBrocken,
        AcknowledgeMissing,
        PrivatorObjectWriteFail,
        PrivatorObjectReadFail
    }
}
