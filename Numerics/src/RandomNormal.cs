using System;

namespace Numerics
{
    /// <summary>
    /// A Gaussian distritution using the Box-Muller transform.
    /// </summary>
    public class RandomNormal
    {
        private bool IsLoaded = false;
        private Random rd;
        private double rand1;
        private double rand2;
        /// <summary>
        /// Mean value of distribution
        /// </summary>
        public double Mean = 0;
        /// <summary>
        /// Variance of the normal distriubtion.
        /// </summary>
        public double Variance = 1;


        /// <summary>
        /// Default contructor using System.Random.
        /// </summary>
        public RandomNormal() : this(new Random()) { }
        /// <summary>
        /// Constructor assigning a seed.
        /// </summary>
        /// <param name="Seed">Random seed of target system, usually derived from the current time.</param>
        public RandomNormal(int Seed) : this(new Random(Seed)) { }



        private RandomNormal(Random Random)
        {
            rd = Random;
        }


        /// <summary>
        /// Randomly selected double along normal distribution curve.
        /// </summary>
        /// <returns></returns>
        public double NextDouble()
        {
            // Box-Muller yields two values per draw. The second call returns the sine partner from
            // the cached pair.
            if (IsLoaded)
            {
                IsLoaded = false;
                // Mean and Variance are read when the value is returned, so changing them between
                // calls also affects the cached partner.
                return Mean + Math.Sqrt(Variance * rand1) * Math.Sin(rand2);
            }
            IsLoaded = true;
            rand1 = rd.NextDouble();
            // rd.NextDouble() can return 0, and Log(0) is negative infinity, so the draw is kept
            // at or above the smallest positive double.
            if (rand1 < double.Epsilon) rand1 = double.Epsilon;
            rand1 = -2 * Math.Log(rand1);
            rand2 = rd.NextDouble() * 2 * Math.PI;
            // Variance is scaled under the square root, so the spread is its square root, the
            // standard deviation.
            return Mean + Math.Sqrt(Variance * rand1) * Math.Cos(rand2);
        }

        /// <summary>
        /// Randomly selected double along normal distribution curve.
        /// </summary>
        /// <param name="Mean">Particular setting of Mean.</param>
        /// <param name="Variance">Particular setting of Variance.</param>
        /// <returns></returns>
        public double NextDouble(double Mean, double Variance) { this.Mean = Mean; this.Variance = Variance; return NextDouble(); }
    }
}
