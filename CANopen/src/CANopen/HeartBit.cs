/*
 * Holds a node ID and the state last decoded from a heartbeat byte, starting in Init.
 */
namespace CANopen
{
  public struct HeartBit
  {
    private uint nodeID;
    private HeartState state;

    public HeartBit(uint nodeid)
    {
      this.nodeID = nodeid;
      this.state = HeartState.Init;
    }

    public void SetHeartByte(byte heartbyte)
    {
      // Only 0, 4, 5, 127 and 255 change the state; any other byte keeps the previous one.
      switch (heartbyte)
      {
        case 0:
          this.state = HeartState.Init;
          break;
        case 4:
          this.state = HeartState.Stoppend;
          break;
        case 5:
          this.state = HeartState.Operational;
          break;
        case 127:
          this.state = HeartState.Pre_OP;
          break;
        case byte.MaxValue:
          this.state = HeartState.Disconnect;
          break;
      }
    }

    public uint Node => this.nodeID;

    public HeartState State => this.state;
  }
}
