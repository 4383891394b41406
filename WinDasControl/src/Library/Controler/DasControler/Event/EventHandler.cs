/*
 * Declares three event-handler signatures, each taking a sender and its own event-args type.
 */
namespace WinDasControl.DasControler
{
    public delegate void ODEventHandler(object sender, ODEventArgs e);

    public delegate void RPDOEventHandler(object sender, RPDOEventArgs e);

    public delegate void ProgressEventHandelr(object sender, ProgressEventArgs e);
}
