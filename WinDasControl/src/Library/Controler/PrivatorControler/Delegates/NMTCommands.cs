/*
 * Lists five NMT commands as int values, starting at zero with NMTStart.
 */
namespace WinDasControl.PrivatorControler
{
    public enum NMTCommands:int
    {
        NMTStart = 0,
        NMTStop,
        NMTPreOperational,
        NMTResetNode,
        NMTResetCommunication
    }
}
