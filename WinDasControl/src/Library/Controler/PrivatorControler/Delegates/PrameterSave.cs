/*
 * Twelve int values: AllPrameters is 0, FlashAllPrameters 1, then Flash1 to Flash10 as 2 to 11.
 */
namespace WinDasControl.PrivatorControler
{
    public enum PrameterSave:int
    {
        AllPrameters = 0,
        FlashAllPrameters,
        Flash1,
        Flash2,
        Flash3,
        Flash4,
        Flash5,
        Flash6,
        Flash7,
        Flash8,
        Flash9,
        Flash10
    }
}
