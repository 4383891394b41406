/*
 * Averages the last Count values in a fixed ring buffer: SetValue writes at arrayStep and wraps it
 * to 0 once the end is passed, overwriting the oldest value. With Count 3, setting 1, 2, 3, 4
 * leaves {4, 2, 3}.
 */
using System;

namespace WinDasControl
{
    public class MovingAverage : IDisposable
    {
        private double[] averageArray;
        private int arrayStep;
        private int ValueSetCount;
        public MovingAverage(int Count)
        {
            averageArray = new double[Count];
        }

        public void SetValue(double value)
        {
            if (averageArray.Length - 1 < arrayStep)
            {
                arrayStep = 0;
            }
            averageArray[arrayStep] = value;
            arrayStep++;
            if (averageArray.Length > ValueSetCount) ValueSetCount++;
        }

        public double GetAverage()
        {
            double returnvalue = 0;
            // Until the buffer fills, only the first ValueSetCount slots are averaged, so 5 and 7
            // give 6; once it is full, the whole array goes to DasMath.Average.
            if (averageArray.Length > ValueSetCount)
            {
                for (int index = 0; index < ValueSetCount; index++)
                {
                    returnvalue += averageArray[index];
                }
                if (ValueSetCount > 0) returnvalue /= ValueSetCount;
            }
            else {
            returnvalue = DasMath.Average(averageArray);
            }
           
            return returnvalue;
        }

        public void Dispose()
        {
            averageArray = null;
            arrayStep = 0;
            ValueSetCount = 0;
        }
    }
}
