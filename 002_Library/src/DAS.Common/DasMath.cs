using System;

namespace WinDasControl
{
	/// <summary>
	/// DasMath 須校は、方郡を指凄する負幹方畠です。
	/// </summary>
    public static class DasMath
	{
        /// <summary>
        /// 方郡。鳥湖の鞭を右導匯。
        /// </summary>
        /// <param name="maxArray">硫象。</param>
        /// <returns>鞭宿。</returns>
        public static double Maximum(Double[] maxArray)
        {
            Double max = maxArray[0];
            for (Int32 i = 0; i < maxArray.Length; i++)
            {
                if (max < maxArray[i])
                {
                    max = maxArray[i];
                }
            }
            return max;
        }
        /// <summary>
        /// 方郡。恪湖の鞭を右導匯。
        /// </summary>
        /// <param name="minArray">硫象。</param>
        /// <returns>鞭宿。</returns>
        public static double Minimum(Double[] minArray)
        {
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
        /// 方郡。恪湖の狛を右導匯。
        /// </summary>
        /// <param name="sumArray">硫象。</param>
        /// <returns>宿。</returns>
        public static double Sum(Double[] sumArray)
        {
            Double sum = 0;
            for (Int32 i = 0; i < sumArray.Length; i++)
            {
                sum += sumArray[i];
            }
            return sum;
        }
        /// <summary>
        /// 方郡。恪湖の狛を右導匯。
        /// </summary>
        /// <param name="sumArray">硫象。</param>
        /// <returns>宿。</returns>
        public static int Sum(Int32[] sumArray)
        {
            Int32 sum = 0;
            for (Int32 i = 0; i < sumArray.Length; i++)
            {
                sum += sumArray[i];
            }
            return sum;
        }
        /// <summary>
        /// 方郡。偏均孔を右導匯。
        /// </summary>
        /// <param name="avrArray">硫象。</param>
        /// <returns>宿。</returns>
        public static Double Average(Double[] avrArray)
        {
            return Sum(avrArray) / avrArray.Length;
        }
        /// <summary>
        /// 方郡。偏均孔を右導匯。
        /// </summary>
        /// <param name="avrArray">硫象。</param>
        /// <returns>宿。</returns>
        public static Int32 Average(Int32[] avrArray)
        {
            return Sum(avrArray) / avrArray.Length;
        }
        /// <summary>
        /// 方郡。堪業孔に坿換する。
        /// </summary>
        /// <param name="degree">業坿。</param>
        /// <returns>李坿。</returns>
        public static Double Radian(double degree)
        {
            return degree * (System.Math.PI / 180.0);
        }
        /// <summary>
        /// 方郡。業坿に坿換する。
        /// </summary>
        /// <param name="radian">堪坿。</param>
        /// <returns>業坿。</returns>
        public static Double Degree(double radian)
        {
            return radian * (180.0 / System.Math.PI);
        }
        /// <summary>
        /// 方郡。庄鯖。
        /// </summary>
        /// <param name="number">方郡象。</param>
        /// <param name="digits">贋匯。</param>
        public static double RoundUp(double number, int digits)
        {
            int n = 1;
            for (int i = 0; i < digits; i++)
            {
                n *= 10;
            }
            return Math.Ceiling(number * n) / n;
        }
        /// <summary>
        /// 方郡。蛍鯖。
        /// </summary>
        /// <param name="number">方郡象。</param>
        /// <param name="digits">贋匯。</param>
        public static double RoundDown(double number, int digits)
        {
            int n = 1;
            for (int i = 0; i < digits; i++)
            {
                n *= 10;
            }
            return Math.Floor(number * n) / n;
        }

        /// <summary>
        /// 恛強号ⅷ駅睡を喚に忖仟。
        /// </summary>
        /// <param name="x">x寄才。</param>
        /// <param name="y">y寄才。</param>
        /// <returns>恛強号ⅷ駅睡の式忖仟</returns>
        public static double[] LinearLeastSquare(double[] x, double[] y)
        {
            double sxx, sxy, sx, sy, a, b;

            double sum_x = 0.0,
            sum_y = 0.0,
            sum_xy = 0.0,
            sum_x2 = 0.0;

            int n = x.Length;

            for (int i = 0; i < n; i++)
            {
                sum_x += x[i];
                sum_y += y[i];
                sum_xy += x[i] * y[i];
                sum_x2 += System.Math.Pow(x[i], 2);
            }

            sxy = sum_xy - sum_x * sum_y / n;
            sxx = sum_x2 - System.Math.Pow(sum_x, 2) / n;
            a = sxy / sxx;
            sx = sum_x / n;
            sy = sum_y / n;
            b = sy - a * sx; //a側↑

            return (new double[] { a, b });
        }
        /// <summary>
        /// 嶄姶欺坿編姶圻圻嬉式晶噐式忖仟。
        /// </summary>
        /// <param name="x">x寄才。</param>
        /// <param name="y">y寄才。</param>
        /// <param name="nterms">寄才方。</param>
        /// <returns>溺らす宿粁。</returns>
        public static double[] PolyFit(double[] x, double[] y, int nterms)
        {
            double[] out_ms = new double[nterms];
            int ndata = 0;
            bool error = false;

            /* x,y寄才侭侏鞭寄才忖仟 */
            if (x.Length < y.Length) ndata = x.Length; else ndata = y.Length;

            /* [X]忖仟), [A] */
            error = false;
            double fi, yfit, ev, sy, sy2, syy;
            double[,] x_matrix = new double[ndata, nterms];
            double[,] a_matrix = new double[nterms, nterms];
            double[] b_matrix = new double[nterms];

            for (int i = 0; i <= ndata - 1; i++)
            {
                fi = x[i];
                x_matrix[i, 0] = 1.0;
                for (int j = 1; j <= nterms - 1; j++)
                {
                    x_matrix[i, j] = x_matrix[i, j - 1] * fi;
                }
            }


            /* [X]⇔[X]*[X], [Y]⇔[X]*y]*/
            Square(x_matrix, y, ref a_matrix, ref b_matrix, ndata, nterms);

            /* [X]吏書[Y]□喚に式忖仟 */
            GaussJordan(a_matrix, b_matrix, ref out_ms, nterms, error);

            /* 式双啜参繁喘嶄強号ⅷ駅晒に圓じ怜重忖仟 */
            sy = 0;
            sy2 = 0;
            syy = 0;

            for (int i = 0; i <= ndata - 1; i++)
            {
                yfit = y[i];
                ev = 0.0;
                //溺鉱侭式よ予嶄
                for (int j = 0; j <= nterms - 1; j++)
                {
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
        /// 嶄姶欺坿編姶。
        /// </summary>
        private static void Square(double[,] x, double[] y, ref double[,] a, ref double[] b, int nrow, int ncol)
        {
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
        /// 嶄姶欺坿編姶□喚に。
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
            idep = 1;

            for (int i = 0; i <= ncol - 1; i++)
            {
                recond[i, 0] = y[i];
                iord[i, 2] = -1;
            }
            det = 1;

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
                                        jrow = k;
                                        irow = j;
                                        rowmax = Math.Abs(b[k, j]);
                                    }
                                }
                            }
                        }
                    }
                }

                iord[irow, 2] = iord[irow, 2] + 1;
                iord[nord, 0] = jrow;
                iord[nord, 1] = irow;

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
                        test = b[j, irow];
                        b[j, irow] = 0;
                        for (int l = 0; l <= ncol - 1; l++) b[j, l] = b[j, l] - b[irow, l] * test;
                        if (idep > 0)
                        {
                            for (int l = 0; l <= idep - 1; l++) recond[j, l] = recond[j, l] - recond[irow, l] * test;
                        }
                    }
                }
            }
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
            for (int i = 0; i <= ncol - 1; i++)
            {
                coef[i] = recond[i, 0];
            }

            recond = null;
            iord = null;
        }
        /// <summary>
        /// □喚に。
        /// </summary>
        public static void Swap(ref double a, ref double b)
        {
            Double work = 0.0;

            work = a;
            a = b;
            b = work;
        }
	}
}
