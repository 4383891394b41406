namespace CANopen
{
  public struct HeartBit
  {
    private uint nodeID;
    private HeartState state;

    public HeartBit(uint nodeid) => this = new HeartBit()
    {
      nodeID = nodeid
    };

    public void SetHeartByte(byte heartbyte)
    {
      byte num = heartbyte;
      switch (num)
      {
        case 0:
        case 4:
        case 5:
          switch (num)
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
          }
          break;
        default:
          switch (num)
          {
            case 127:
              this.state = HeartState.Pre_OP;
              break;
            case byte.MaxValue:
              this.state = HeartState.Disconnect;
              break;
          }
          break;
      }
    }

    public uint Node => this.nodeID;

    public HeartState State => this.state;
  }
}
