/*
 * Eight int codes: ObjectRead is 0, four write widths 1 to 4, then the releases and the error.
 */
namespace WinDasControl.PrivatorControler
{
    public enum PrivatorObjectCommand : int
    {
        ObjectRead = 0,
        ObjectWrite_8Bit,
        ObjectWrite_16Bit,
        ObjectWrite_24Bit,
        ObjectWrite_32Bit,
        Release_ObjectRead,
        Release_ObjectWrite,
        Error_ObjectCommand
    }
}
