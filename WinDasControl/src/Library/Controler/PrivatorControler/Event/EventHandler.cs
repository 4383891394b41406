/*
 * Declares handler signatures for this namespace, with PDOEventArgs aliased from CANopen;
 * ODEventHandler and ProgressEventHandelr are separate types from the same-named DasControler
 * delegates.
 */
using WinDasControl.DasControler;
using PDOEventArgs = CANopen.PDOEventArgs;

namespace WinDasControl.PrivatorControler
{
    public class ExcetionEventArgs : System.EventArgs { }

    public delegate void ODEventHandler(object sender, ODEventArgs e);
    public delegate void ExcetionEventHandler(object sender, ExcetionEventArgs e);
    public delegate void PDOEventHandler(object sender, PDOEventArgs e);


    public delegate void ProgressEventHandelr(object sender, ProgressEventArgs e);
}
