/*
 * Collects error statistics that compare test values with reference values, either one pair at a
 * time or by merging another accumulator. Each pair's scaled error updates running sums for mean,
 * bias, log error and maximum, plus a per-decade histogram. Averages divide those sums by the
 * count of non-NaN samples when read.
 */
using System;

namespace Numerics
{
    public class ErrorDistribution : ICloneable
    {
        public static ErrorDistribution[] Array(int Length)
        {
            var A = new ErrorDistribution[Length];
            for (int i = 0; i < Length; i++)
                A[i] = new ErrorDistribution();

            return A;
        }

        public static int ErrLog_Length
        { get { return ErrLog_Length_; } set { ErrLog_Length_ = Math.Max(2, Math.Min(24, value)); } }
        int ErrCount_ = 0;
        int ErrCount_NaN_ = 0;
        int[] ErrLog_ = new int[ErrLog_Length];
        /// <summary>
        /// ErrAve_offset floors each logged error, so a zero error adds log(1e-20) instead of
        /// negative infinity.
        /// </summary>
        double ErrAve_sum_ = 0, ErrAve_prd_ = 0, ErrAve_offset = 1e-20;
        double ErrBias_ = 0;
        double ErrMax_ = 0;

        public ErrorDistribution()
        {
        }

        public ErrorDistribution(ErrorDistribution ed)
        {
            Add(ed);
        }

        public double ErrAve_sum
        {
            get
            {
                // With no samples this is 0/0, which gives NaN; the same holds for the other
                // averages.
                return ErrAve_sum_ / ErrCount_;
            }
        }

        public double ErrBias
        {
            get
            {
                return ErrBias_ / ErrCount_;
            }
        }

        public double ErrMax
        {
            get
            {
                return ErrMax_;
            }
        }

        public double ErrAve_prd
        {
            get
            {
                // The exponent of the mean log error, which is the geometric mean.
                return Math.Exp(ErrAve_prd_ / ErrCount_);
            }
        }

        public int[] ErrLog
        {
            get
            {
                return ErrLog_.Clone() as int[];
            }
        }

        public int Count
        {
            get { return ErrCount_; }
        }

        public void Add(double val_test, double val_ok)
        {
            // This is a relative error when |val_ok| exceeds 1 and a plain difference otherwise;
            // for example, test 102 and ok 100 give 0.02.
            double err = (val_test - val_ok) / Math.Max(1, Math.Abs(val_ok));
            double erra = Math.Abs(err);

            // NaN pairs are counted separately and left out of every statistic.
            if (double.IsNaN(err))
            {
                ErrCount_NaN_++;
                return;
            }

            ErrCount_++;
            ErrAve_sum_ += erra;
            ErrAve_prd_ += Math.Log(Math.Max(erra, ErrAve_offset));

            ErrBias_ += err;
            ErrMax_ = Math.Max(ErrMax_, erra);

            // Bucket i counts errors of at least 10^-i; for example, 0.005 misses 1, 0.1 and 0.01
            // and lands in bucket 3.
            double range = 1;
            for (int i = 0; i < ErrLog_.Length - 1; i++)
            {
                if (erra >= range)
                {
                    ErrLog_[i]++;
                    return;
                }
                range *= 0.1;
            }
            ErrLog_[ErrLog_.Length - 1]++;
        }

        public void Add(ErrorDistribution ed)
        {
            ErrCount_ += ed.ErrCount_;
            ErrCount_NaN_ += ed.ErrCount_NaN_;
            ErrAve_sum_ += ed.ErrAve_sum_;
            ErrAve_prd_ += ed.ErrAve_prd_;
            ErrBias_ += ed.ErrBias_;
            ErrMax_ = Math.Max(ErrMax_, ed.ErrMax_);

            // Histograms of different lengths merge bucket by bucket into the longer one.
            int ne = Math.Max(ErrLog_.Length, ed.ErrLog_.Length);
            int[] _ErrLog_ = new int[ne];
            for (int i = 0; i < ErrLog_.Length; i++)
                _ErrLog_[i] += ErrLog_[i];
            for (int i = 0; i < ed.ErrLog_.Length; i++)
                _ErrLog_[i] += ed.ErrLog_[i];
            ErrLog_ = _ErrLog_;
        }

        public virtual object Clone()
        {
            // The clone shares no histogram array, because Add builds a fresh one.
            return new ErrorDistribution(this);
        }

        public override string ToString()
        {
            return "Bias=" + ErrBias + ".Ave=" + ErrAve_sum + ".Max=" + ErrMax + ".Count=" + Count;
        }

        static int ErrLog_Length_ = 19;
    }
}
