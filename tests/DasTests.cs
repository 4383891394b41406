/*
 * Checks WinDasControl helpers that need no port: DasMath statistics, angles, rounding and curve
 * fits; the byte layout and checksum of DAS and Privator packets; lookups in Privator blocks; the
 * moving average; hex parsing; and the UnionData overlay. Expected bytes are written as
 * BitConverter.ToString gives them.
 */
using System;
using System.Linq;
using WinDasControl;
using WinDasControl.DasControler;
using WinDasControl.PrivatorControler;
using Xunit;

public class DasTests
{
    [Fact]
    public void DasMathStatisticsAnglesAndRounding()
    {
        Assert.Equal(3, DasMath.Minimum(new double[] { 3, 5, 7 }));
        Assert.Equal(-3, DasMath.Maximum(new double[] { -3, -5 }));
        Assert.Equal(15, DasMath.Sum(new double[] { 3, 5, 7 }));
        Assert.Equal(5, DasMath.Average(new double[] { 3, 5, 7 }));
        // The integer overload gives 3 for 3 and 4, where the mean is 3.5.
        Assert.Equal(3, DasMath.Average(new[] { 3, 4 }));
        Assert.Equal(Math.PI, DasMath.Radian(180), 12);
        Assert.Equal(90, DasMath.Degree(Math.PI / 2), 12);
        Assert.Equal(1.24, DasMath.RoundUp(1.231, 2), 12);
        Assert.Equal(1.23, DasMath.RoundDown(1.239, 2), 12);
    }

    [Fact]
    public void CurveFitsRecoverTheCoefficientsTheDataWasMadeFrom()
    {
        double[] x = { -2, -1, 0.5, 1, 3 };
        // The fit comes back as slope then intercept, so y = 2x + 1 gives {2, 1}.
        double[] line = DasMath.LinearLeastSquare(x, x.Select(v => 2 * v + 1).ToArray());
        Assert.Equal(2, line[0], 9);
        Assert.Equal(1, line[1], 9);

        // The last argument is the number of coefficients, four for a cubic. They come back from
        // the constant term up: 4, -0.5, 0.25, -1.
        double[] poly = DasMath.PolyFit(x, x.Select(v => 4 - 0.5 * v + 0.25 * v * v - v * v * v).ToArray(), 4);
        double[] expected = { 4, -0.5, 0.25, -1 };
        for (int i = 0; i < 4; i++)
            Assert.Equal(expected[i], poly[i], 9);
    }

    [Fact]
    public void DasPacketsSerializeWithTheirChecksum()
    {
        DasData data = new DasData(new CANID(0x02, 0x06), 0x21, 0x00, 1, 0x23, 300);
        Assert.Equal("00-21-01-2C-01-00-00", BitConverter.ToString(data.Union));
        // 300 is 0x012C, written 2C-01. The checksum is the low byte of the sum of the bytes
        // between F0 and itself: 02+06+23+00+21+01+2C+01+00+00 = 0x7A.
        Assert.Equal("F0-02-06-23-00-21-01-2C-01-00-00-7A-E0", BitConverter.ToString(data.SerialUnion));
        Assert.Equal("602", data.ID.Union);
        // a two-byte value and a two-byte ID are filled up to four bytes
        Assert.Equal("00-21-01-2C-01-00-00", BitConverter.ToString(new DasData(new CANID(0x02, 0x06), 0x21, 0x00, 1, 0x2B, new byte[] { 0x2C, 0x01 }).Union));
        // The ID bytes come low first, so 82 05 prints as 582.
        Assert.Equal("582", new CANID(new byte[] { 0x82, 0x05 }).Union);

        DasDataBlock block = new DasDataBlock(new CANID(0x02, 0x06), 0x21, 0x00, 1, 3, 0x23, new[] { 10, 20, -1 });
        Assert.Equal(new byte[] { 1, 2, 3 }, block.DasData.Select(d => d.Subindex));
        Assert.Equal(new[] { 10, 20, -1 }, block.DasData.Select(d => d.GetDataToInt32()));
        // -1 fills the data with FF, and 02+06+23+00+21+03 plus four FF is 0x44B, so the checksum
        // byte is 4B.
        Assert.Equal("F0-02-06-23-00-21-03-FF-FF-FF-FF-4B-E0", BitConverter.ToString(block.SerialUnion[2]));
        // These count as equal although the CANID and command byte differ from those of the first
        // entry.
        Assert.True(block.DasData[0].Equals(new DasData(new CANID(0, 0), 0x21, 0x00, 1, 0, 10)));
        Assert.False(block.DasData[0].Equals(block.DasData[1]));
        // values beyond the end subindex or the subindex array are left out
        Assert.Equal(2, new DasDataBlock(new CANID(0x02, 0x06), 0x21, 0x00, 1, 2, 0x23, new[] { 1, 2, 3 }).DasData.Length);
        // A one-entry subindex array yields one DasData even though two values are given.
        Assert.Single(new DasDataBlock(new CANID(0x02, 0x06), 0x21, 0x00, new byte[] { 4 }, 0x23, new[] { 1, 2 }).DasData);

        // received records (index, subindex, data) become DasData of the DAS unit 0x0582
        DasData[] received = new ODEventArgs(block.DasData).ReceiveDasData;
        Assert.Equal(new[] { 10, 20, -1 }, received.Select(d => d.GetDataToInt32()));
        Assert.True(received.Zip(block.DasData, (a, b) => a.EqualsIndex(b)).All(same => same));
        Assert.Equal("582", received[0].ID.Union);

        RPDOEventArgs pdo = new RPDOEventArgs(new byte[] { 0x82, 0x01 }, new byte[] { 1 });
        Assert.Equal("182", pdo.ReceiveCANID.Union);
    }

    [Fact]
    public void PrivatorBlocksUnionAndRange()
    {
        byte write32 = (byte)PrivatorObjectCommand.ObjectWrite_32Bit;
        // ObjectWrite_32Bit shows as command byte 04. Each Union is the command, index low, index
        // high and subindex, followed by four data bytes.
        PrivatorDataBlock block = new PrivatorDataBlock(CANID.Empty, 0x21, 0x00, 1, 2, write32, new[] { 5, -1 });
        // A float value is kept as the four bytes BitConverter gives for it.
        block.Add(CANID.Empty, new PrivatorIndexBlock(0x22, 0x00, new byte[] { 7 }), write32, new[] { 2.5f });
        Assert.Equal(new[] { "04-00-21-01-05-00-00-00", "04-00-21-02-FF-FF-FF-FF", "04-00-22-07-" + BitConverter.ToString(BitConverter.GetBytes(2.5f)) },
            block.Union.Select(b => BitConverter.ToString(b)));
        Assert.Equal(new byte[] { 5, 0, 0, 0 }, block.Data[0]);

        PrivatorIndexBlock wanted = new PrivatorIndexBlock(0x21, 0x00, 2, 2);
        wanted.Add(0x22, 0x00, 7);
        // GetRagne returns the entries whose index and subindex appear in the wanted list:
        // subindex 2 of 0x2100 and subindex 7 of 0x2200.
        PrivatorData[] found = block.GetRagne(wanted);
        Assert.Equal(new byte[] { 2, 7 }, found.Select(d => d.PrivatorIndex.SubIndex));

        PrivatorIndexBlock partly = new PrivatorIndexBlock(0x21, 0x00, 1, 1);
        partly.Add(0x30, 0x00, 1);
        // The index 0x3000, which the block lacks, is skipped, so only subindex 1 is returned.
        Assert.Single(block.GetRagne(partly));

        // a short value is filled up to four bytes; empty and cleared blocks hold nothing
        Assert.Equal("04-00-21-01-05-00-00-00", BitConverter.ToString(new PrivatorData(CANID.Empty, 0x21, 0x00, 1, write32, new byte[] { 5 }).Union));
        Assert.Equal(2, new PrivatorDataBlock(CANID.Empty, 0x21, 0x00, 1, 2, write32, new[] { 1, 2, 3 }).Length);
        Assert.Equal(0, new PrivatorIndexBlock().Length);
        Assert.Empty(new PrivatorIndexBlock().PrivatorIndex);
        block.Clear();
        Assert.Equal(0, block.Length);
        Assert.Empty(block.Union);
    }

    [Fact]
    public void MovingAverageBeforeAndAfterItsWindowFills()
    {
        MovingAverage average = new MovingAverage(3);
        average.SetValue(3);
        average.SetValue(6);
        // Before the window of 3 fills, the average is over the values so far: (3+6)/2 = 4.5.
        Assert.Equal(4.5, average.GetAverage());
        average.SetValue(9);
        average.SetValue(12);
        // Once the window is full the oldest value drops out, so 6, 9 and 12 average 9.
        Assert.Equal(9, average.GetAverage());
    }

    [Fact]
    public void HelpersConvertHexStringsAndOverlayBytes()
    {
        Assert.Equal(new byte[] { 0x0A, 0x1B, 0xFF }, Funtions.StringToByteArray("0A1BFF"));

        UnionData union = new UnionData();
        union.Int32 = 0x04030201;
        // The fields share the same bytes, least significant first, so 0x04030201 reads as bytes
        // 1, 2, 3, 4 and as the Int16 0x0201.
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, new[] { union.Byte0, union.Byte1, union.Byte2, union.Byte3 });
        Assert.Equal(0x0201, union.Int16);
        union.Single = 1f;
        // 1f is 0x3F800000 in IEEE 754 single precision.
        Assert.Equal(0x3F800000u, union.UInt32);
    }
}
