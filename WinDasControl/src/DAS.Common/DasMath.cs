/*
 * Static numeric helpers over double and int arrays: extremes, sums and means, degree–radian
 * conversion, rounding up or down at a decimal digit, and least-squares fitting. PolyFit builds a
 * matrix whose column j holds x to the power j, passes it to Square to form the normal equations,
 * and passes those to GaussJordan, which writes the solved coefficients into PolyFit's result
 * array. LinearLeastSquare fits a straight line from running sums alone and does not use those
 * helpers. The class has no fields, so its methods share no state and need no call order.
 */
using System;

namespace WinDasControl
{
	/// <summary>
	/// DasMath クラスは、数値計算を提供する静的クラスです。
	/// </summary>
    public static class DasMath
	{
        /// <summary>
        /// 配列の最大値を求めます。
        /// </summary>
        /// <param name="maxArray">配列。</param>
        /// <returns>最大値。</returns>
        public static double Maximum(Double[] maxArray)
        {
            // Seeding with element 0 means an empty array throws IndexOutOfRangeException, and the
            // loop's first pass compares that element with itself.
            Double max = maxArray[0];
            for (Int32 i = 0; i < maxArray.Length; i++)
            {
                // Strict less-than keeps the current maximum on ties. Example: {3, 7, 2} starts at
                // 3, takes 7 at i = 1, then keeps 7. A NaN at index 0 is never replaced, since
                // every comparison with NaN is false.
                if (max < maxArray[i])
                {
                    max = maxArray[i];
                }
            }
            return max;
        }
        /// <summary>
        /// 配列の最小値を求めます。
        /// </summary>
        /// <param name="minArray">配列。</param>
        /// <returns>最小値。</returns>
        public static double Minimum(Double[] minArray)
        {
            // As in Maximum, an empty array throws at this read, and ties or NaN comparisons leave
            // min unchanged.
            Double min = minArray[0];
            for (Int32 i = 0; i < minArray.Length; i++)
            {
                if (min > minArray[i])
                {
                    min = minArray[i];
                }
            }
            return min;
        }
        /// <summary>
        /// 配列の合計を求めます。
        /// </summary>
        /// <param name="sumArray">配列。</param>
        /// <returns>合計。</returns>
        public static double Sum(Double[] sumArray)
        {
            // Starting from 0 makes an empty array sum to 0 instead of throwing.
            Double sum = 0;
            for (Int32 i = 0; i < sumArray.Length; i++)
            {
                sum += sumArray[i];
            }
            return sum;
        }
        /// <summary>
        /// 配列の合計を求めます。
        /// </summary>
        /// <param name="sumArray">配列。</param>
        /// <returns>合計。</returns>
        public static int Sum(Int32[] sumArray)
        {
            // Int32 addition is unchecked unless the project turns on overflow checking, so a
            // total past Int32.MaxValue wraps to a negative number instead of throwing.
            Int32 sum = 0;
            for (Int32 i = 0; i < sumArray.Length; i++)
            {
                sum += sumArray[i];
            }
            return sum;
        }
        /// <summary>
        /// 平均値を求めます。
        /// </summary>
        /// <param name="avrArray">配列。</param>
        /// <returns>平均値。</returns>
        public static Double Average(Double[] avrArray)
        {
            // An empty array gives 0.0 / 0, which is NaN rather than an exception.
            return Sum(avrArray) / avrArray.Length;
        }
        /// <summary>
        /// 平均値を求めます。
        /// </summary>
        /// <param name="avrArray">配列。</param>
        /// <returns>平均値。</returns>
        public static Int32 Average(Int32[] avrArray)
        {
            // Integer division truncates toward zero: {1, 2} gives 3 / 2 = 1 and {-1, -2} gives
            // -1. An empty array throws DivideByZeroException.
            return Sum(avrArray) / avrArray.Length;
        }
        /// <summary>
        /// 度をラジアンに変換する。
        /// </summary>
        /// <param name="degree">度。</param>
        /// <returns>ラジアン。</returns>
        public static Double Radian(double degree)
        {
            // Multiplies by π/180, so 180 gives π and 90 gives π/2.
            return degree * (System.Math.PI / 180.0);
        }
        /// <summary>
        /// ラジアンを度に変換する。
        /// </summary>
        /// <param name="radian">ラジアン。</param>
        /// <returns>度。</returns>
        public static Double Degree(double radian)
        {
            // Inverse of Radian: π gives 180.
            return radian * (180.0 / System.Math.PI);
        }
        /// <summary>
        /// 切り上げ。
        /// </summary>
        /// <param name="number">数値。</param>
        /// <param name="digits">小数点以下の桁数。</param>
        public static double RoundUp(double number, int digits)
        {
            // n becomes 10 to the power digits, e.g. 100 for digits 2. Zero or negative digits
            // leave n at 1, so the result is a whole number; n is an Int32, so digits above 9
            // overflow it.
            int n = 1;
            for (int i = 0; i < digits; i++)
            {
                n *= 10;
            }
            // Scale, take the ceiling, scale back: 1.231 with digits 2 gives Ceiling(123.1) = 124,
            // then 1.24. Ceiling moves negatives toward zero, so -1.239 gives -1.23.
            return Math.Ceiling(number * n) / n;
        }
        /// <summary>
        /// 切り捨て。
        /// </summary>
        /// <param name="number">数値。</param>
        /// <param name="digits">小数点以下の桁数。</param>
        public static double RoundDown(double number, int digits)
        {
            int n = 1;
            for (int i = 0; i < digits; i++)
            {
                n *= 10;
            }
            // Floor moves toward negative infinity: 1.239 with digits 2 gives Floor(123.9) = 123,
            // then 1.23, while -1.231 gives Floor(-123.1) = -124, then -1.24.
            return Math.Floor(number * n) / n;
        }

        /// <summary>
        /// 線形最小二乗法で直線の係数を求めます。
        /// </summary>
        /// <param name="x">xデータ。</param>
        /// <param name="y">yデータ。</param>
        /// <returns>直線の係数(傾き a、切片 b)</returns>
        public static double[] LinearLeastSquare(double[] x, double[] y)
        {
            double sxx, sxy, sx, sy, a, b;

            double sum_x = 0.0,
            sum_y = 0.0,
            sum_xy = 0.0,
            sum_x2 = 0.0;

            // The point count comes from x alone, so y needs at least x.Length entries; an empty x
            // makes every division below 0/0, and both results come out NaN.
            int n = x.Length;

            for (int i = 0; i < n; i++)
            {
                sum_x += x[i];
                sum_y += y[i];
                sum_xy += x[i] * y[i];
                sum_x2 += System.Math.Pow(x[i], 2);
            }

            // sxy and sxx are the centred sums Σxy − ΣxΣy/n and Σx² − (Σx)²/n, the numerator and
            // denominator of the slope.
            sxy = sum_xy - sum_x * sum_y / n;
            sxx = sum_x2 - System.Math.Pow(sum_x, 2) / n;
            // If all x are equal, sxx is 0 and the slope is infinite or NaN. Example: x {0, 1, 2},
            // y {1, 3, 5} gives Σx = 3, Σy = 9, Σxy = 13, Σx² = 5, so sxy = 4, sxx = 2, a = 2, and
            // b = 3 − 2·1 = 1.
            a = sxy / sxx;
            sx = sum_x / n;
            sy = sum_y / n;
            b = sy - a * sx; //切片

            // The result holds the slope at index 0 and the intercept at index 1.
            return (new double[] { a, b });
        }
        /// <summary>
        /// 最小二乗法で多項式の係数を求めます。
        /// </summary>
        /// <param name="x">xデータ。</param>
        /// <param name="y">yデータ。</param>
        /// <param name="nterms">項数。</param>
        /// <returns>多項式の係数。</returns>
        public static double[] PolyFit(double[] x, double[] y, int nterms)
        {
            // Coefficients come back in ascending power order, index 0 being the constant term,
            // because column j of x_matrix holds x to the power j.
            double[] out_ms = new double[nterms];
            int ndata = 0;
            bool error = false;

            /* x,yデータの少ない方をデータ数とする */
            if (x.Length < y.Length) ndata = x.Length; else ndata = y.Length;

            /* [X]行列の作成, [A] */
            error = false;
            double fi, yfit, ev, sy, sy2, syy;
            // One row per data point and one column per term; a_matrix and b_matrix are the
            // nterms-sized normal equations that Square fills.
            double[,] x_matrix = new double[ndata, nterms];
            double[,] a_matrix = new double[nterms, nterms];
            double[] b_matrix = new double[nterms];

            // Each power is the previous one times x, so x = 2 with nterms 3 gives the row {1, 2,
            // 4}.
            for (int i = 0; i <= ndata - 1; i++)
            {
                fi = x[i];
                x_matrix[i, 0] = 1.0;
                for (int j = 1; j <= nterms - 1; j++)
                {
                    x_matrix[i, j] = x_matrix[i, j - 1] * fi;
                }
            }


            /* [A]=[X]'*[X], [B]=[X]'*[Y] */
            Square(x_matrix, y, ref a_matrix, ref b_matrix, ndata, nterms);

            /* [A][C]=[B]を解いて係数を求める */
            GaussJordan(a_matrix, b_matrix, ref out_ms, nterms, error);

            /* 求めた係数による近似値と実測値の残差を求める */
            sy = 0;
            sy2 = 0;
            syy = 0;

            for (int i = 0; i <= ndata - 1; i++)
            {
                yfit = y[i];
                ev = 0.0;
                //近似値を求める
                for (int j = 0; j <= nterms - 1; j++)
                {
                    // ev is the fitted polynomial at x[i]: the dot product of the coefficients
                    // with row i of x_matrix.
                    ev = ev + out_ms[j] * x_matrix[i, j];
                }
                syy = syy + System.Math.Pow(ev - yfit, 2.0);
                sy = sy + yfit;
                sy2 = sy2 + yfit * yfit;
            }

            b_matrix = null;
            a_matrix = null;
            x_matrix = null;

            return out_ms;
        }
        /// <summary>
        /// 正規方程式を作る。
        /// </summary>
        private static void Square(double[,] x, double[] y, ref double[,] a, ref double[] b, int nrow, int ncol)
        {
            // Builds the normal equations of least squares: a becomes XᵀX, an ncol × ncol matrix
            // of sums over the nrow data rows, and b becomes Xᵀy. Only entries with j ≤ i are
            // summed, and each is copied to a[j, i], so a comes out symmetric.
            for (int i = 0; i <= ncol - 1; i++)
            {
                for (int j = 0; j <= i; j++)
                {
                    a[i, j] = 0;
                    for (int k = 0; k <= nrow - 1; k++)
                    {
                        a[i, j] = a[i, j] + x[k, j] * x[k, i];
                        if (i != j) a[j, i] = a[i, j];
                    }
                    b[i] = 0;
                    for (int k = 0; k <= nrow - 1; k++)
                    {
                        b[i] = b[i] + y[k] * x[k, i];
                    }
                }
            }
        }
        /// <summary>
        /// ガウス・ジョルダン法で連立方程式を解く。
        /// </summary>
        private static void GaussJordan(double[,] b, double[] y, ref double[] coef, int ncol, bool error)
        {
            int idep = 0;

            int[,] iord = new int[ncol, 3];
            double[,] recond = new double[ncol, ncol];
            double det, test, rowmax, pivot;
            int irow = 0;
            int jrow = 0;

            error = false;
            // idep counts the right-hand-side columns carried in recond; at 1 only column 0 takes
            // part.
            idep = 1;

            // Column 0 of recond starts as the right-hand side and becomes the solution through
            // the same row operations applied to b; each iord flag starts at -1, meaning that row
            // and column have not yet held a pivot.
            for (int i = 0; i <= ncol - 1; i++)
            {
                recond[i, 0] = y[i];
                iord[i, 2] = -1;
            }
            det = 1;

            // Full pivoting: each pass takes, among rows and columns not yet pivoted, the entry
            // with the largest absolute value as the pivot.
            for (int nord = 0; nord <= ncol - 1; nord++)
            {
                rowmax = 0;
                for (int k = 0; k <= ncol - 1; k++)
                {
                    if (iord[k, 2] != 0)
                    {
                        for (int j = 0; j <= ncol - 1; j++)
                        {
                            if (iord[j, 2] > 0)
                                error = true;
                            else
                            {
                                if (iord[j, 2] < 0)
                                {
                                    if (Math.Abs(b[k, j]) > rowmax)
                                    {
                                        // jrow records the pivot's row and irow its column.
                                        jrow = k;
                                        irow = j;
                                        rowmax = Math.Abs(b[k, j]);
                                    }
                                }
                            }
                        }
                    }
                }

                // The flag goes from -1 to 0, so column irow and row irow drop out of later
                // searches.
                iord[irow, 2] = iord[irow, 2] + 1;
                // iord[nord, 0] and iord[nord, 1] log this pass's pivot row and column so the
                // resulting column order can be undone at the end.
                iord[nord, 0] = jrow;
                iord[nord, 1] = irow;

                // Exchanging rows jrow and irow, in b and in recond, moves the pivot onto the
                // diagonal at [irow, irow].
                if (jrow != irow)
                {
                    det = -det;
                    for (int l = 0; l <= ncol - 1; l++)
                    {
                        Swap(ref b[jrow, l], ref b[irow, l]);
                    }
                    if (idep > 0)
                    {
                        for (int l = 0; l <= idep - 1; l++)
                        {

                            Swap(ref recond[jrow, l], ref recond[irow, l]);
                        }
                    }
                }

                pivot = b[irow, irow];
                det = det * pivot;

                // Writing 1 on the diagonal before dividing the row leaves 1/pivot there, which is
                // how b is replaced by its inverse in place as the passes go on.
                b[irow, irow] = 1;
                for (int l = 0; l <= ncol - 1; l++) b[irow, l] = b[irow, l] / pivot;
                if (idep > 0)
                {
                    for (int l = 0; l <= idep - 1; l++) recond[irow, l] = recond[irow, l] / pivot;
                }
                for (int j = 0; j <= ncol - 1; j++)
                {
                    if (j != irow)
                    {
                        // test is row j's multiplier; zeroing b[j, irow] first makes the
                        // subtraction leave −test/pivot there, the matching inverse entry. Every
                        // other row, including rows already pivoted, is cleared in this column.
                        test = b[j, irow];
                        b[j, irow] = 0;
                        for (int l = 0; l <= ncol - 1; l++) b[j, l] = b[j, l] - b[irow, l] * test;
                        if (idep > 0)
                        {
                            // The same subtraction on recond keeps the right-hand side in step
                            // with b.
                            for (int l = 0; l <= idep - 1; l++) recond[j, l] = recond[j, l] - recond[irow, l] * test;
                        }
                    }
                }
            }
            // Replaying the logged pivots in reverse order swaps columns of b back, putting the
            // inverse's columns in order; recond needs no such step because the row swaps were
            // applied to it directly.
            for (int nord = 0; nord <= ncol - 1; nord++)
            {
                int j = ncol - nord - 1;
                if (iord[j, 0] != iord[j, 1])
                {
                    jrow = iord[j, 0];
                    irow = iord[j, 1];

                    for (int i = 0; i <= ncol - 1; i++)
                    {
                        Swap(ref b[i, jrow], ref b[i, irow]);
                    }
                }
            }

            for (int k = 0; k <= ncol - 1; k++)
            {
                if (iord[k, 2] != 0)
                {
                    error = true;
                }
            }
            // The solution is copied element by element into coef, which must already hold ncol
            // entries.
            for (int i = 0; i <= ncol - 1; i++)
            {
                coef[i] = recond[i, 0];
            }

            recond = null;
            iord = null;
        }
        /// <summary>
        /// 入れ替え。
        /// </summary>
        public static void Swap(ref double a, ref double b)
        {
            // Swaps through a temporary; callers pass array elements by ref, so the exchange
            // happens in the arrays themselves.
            Double work = 0.0;

            work = a;
            a = b;
            b = work;
        }
	}
}
