/*
 * Evaluates special functions in double precision. The complete elliptic integral of the second
 * kind comes from two polynomials in the complementary parameter plus a logarithmic term. The
 * incomplete integral reduces the angle, then runs an arithmetic-geometric-mean iteration and
 * scales the result with the complete integral and a second polynomial approximation. Ei uses
 * rational approximations chosen by the range of x. En picks between a power series for x ≤ 1 and
 * a continued fraction for x > 1.
 */
using System;

namespace Numerics
{
	/// <summary>
	/// Special Functions.
	/// </summary>
	public static class Functions
	{
		#region Fields

		private const double PI2 = Math.PI / 2.0;
		private static readonly double DoubleEps = PhysicalConstants.DoubleEps;
		private const double EulerConst = PhysicalConstants.EulerConst; // Euler's constant γ.

		#endregion

		#region Elliptic Integrals

		/// <summary>
		/// Incomplete elliptic integral of the second kind.
		/// </summary>
		/// <param name="phi">Phi (in radians).</param>
		/// <param name="m">m = k*k, integration range is 0 &lt;= k &lt;= 1.</param>
		public static double EllipticIntegral(double phi, double m)
		{
			double a, c, x, y, ap;
			double A, B, F;
			int appr, sign, KK, halfTurns;

			// With m = 0 the integrand is 1, so the integral equals phi.
			if (m == 0.0) return phi;

			A = phi;
			// KK is made even, so A = phi − KK·π/2 lies in [−π/2, π/2). Each π of reduced angle
			// adds twice the complete integral, which is KK·x. For phi = 2.0: floor(1.27) = 1 is
			// bumped to 2, and A = 2 − π ≈ −1.14, so sign = −1 and the result is 2x − E(1.14).
			KK = (int)Math.Floor(A / PI2);
			if ((KK % 2) != 0) KK++;
			A -= KK * PI2;
			if (A < 0.0)
			{
				A = -A;
				sign = -1;
			}
			else sign = 1;

			B = 1.0 - m;
			x = EllipticIntegral(m);
			// Here m = 1, where the integral over the reduced angle is sin A.
			if (B == 0.0)
			{
				F = Math.Sin(A);
				if (sign < 0) F = -F;
				y = F + (KK * x);
				return y;
			}

			y = Math.Tan(A);
			a = Math.Sqrt(B);
			// For a steep tangent, the angle is mapped to one with tangent 1/(a·y). The check that
			// this is below 10 keeps the recursive call out of this branch, so the recursion is
			// one level deep.
			if (Math.Abs(y) > 10.0)
			{
				ap = 1.0 / (a * y);
				if (Math.Abs(ap) < 10.0)
				{
					ap = Math.Atan(ap);
					F = x + m * Math.Sin(A) * Math.Sin(ap) - EllipticIntegral(ap, m);
					if (sign < 0) F = -F;
					y = F + (KK * x);
					return y;
				}
			}

			c = Math.Sqrt(m);
			B = 1.0;
			appr = 1;
			ap = 0.0;
			halfTurns = 0;

			// B and a are the arithmetic and geometric means, starting from 1 and √(1−m), and c is
			// their half-difference. halfTurns adds back the multiples of π that atan would drop,
			// and appr doubles each step. The loop stops once c/B is below DoubleEps.
			while (Math.Abs(c / B) > DoubleEps)
			{
				F = a / B;
				A = A + Math.Atan(y * F) + (halfTurns * Math.PI);
				halfTurns = (int)((A + PI2) / Math.PI);
				y = y * (1.0 + F) / (1.0 - (F * y * y));
				c = 0.5 * (B - a);
				F = Math.Sqrt(B * a);
				B = 0.5 * (B + a);
				a = F;
				appr += appr;
				ap = ap + c * Math.Sin(A);
			}

			// The reduced angle is divided by appr·B and scaled by the ratio of the complete
			// integral x to EllipticIntegralPrec(1−m). The sum of c·sin(A) terms is then added,
			// and the sign and the KK·x half-periods are restored.
			F = x / EllipticIntegralPrec(1.0 - m);
			F *= (Math.Atan(y) + (halfTurns * Math.PI)) / (appr * B);
			F += ap;
			if (sign < 0) F = -F;
			y = F + (KK * x);
			return y;
		}
		/// <summary>
		/// Complete elliptic integral of the second kind.
		/// </summary>
		/// <param name="m">m = k*k, integration range 0 &lt;= k &lt;= 1.</param>
		public static double EllipticIntegral(double m)
		{
			double a, b;

			// Outside 0 ≤ m ≤ 1 the result is NaN; m is then replaced by its complement 1 − m.
			if (m < 0.0 || m > 1.0) return double.NaN;
			m = 1.0 - m;
			// Avoids log(0) at m = 1. For m = 0 the complement is 1, the log term vanishes, and
			// the result is the sum of the a coefficients, about 1.5708, which is π/2.
			if (m == 0.0) return 1.0;

			a = 0.00015355257730101330;
			a = a * m + 0.00250888492163602040;
			a = a * m + 0.00868786816565889600;
			a = a * m + 0.01073509490560761900;
			a = a * m + 0.00777395492516787100;
			a = a * m + 0.00758395289413514700;
			a = a * m + 0.01156884368105741200;
			a = a * m + 0.02183179960155572400;
			a = a * m + 0.05680519456178606000;
			a = a * m + 0.44314718056099084000;
			a = a * m + 1.0;

			b = 0.000032795489857648585;
			b = b * m + 0.00100962792679356720;
			b = b * m + 0.00650609489976927500;
			b = b * m + 0.01688621639933113300;
			b = b * m + 0.02617697424544936400;
			b = b * m + 0.03348339048882249000;
			b = b * m + 0.04271809265189315000;
			b = b * m + 0.05859366344711010000;
			b = b * m + 0.09374999971976443000;
			b = b * m + 0.24999999999988830000;

			return a - (b * m * Math.Log(m));
		}

		private static double EllipticIntegralPrec(double m)
		{
			// For arguments at or below DoubleEps only the constant terms of both polynomials are
			// kept. An argument of 0 gives positive infinity, since −0.5·log(0) is +∞.
			if (m <= DoubleEps) return 1.38629436111989060 - 0.5 * Math.Log(m);

			double a, b;

			a = 0.00013798286460627325;
			a = a * m + 0.00228025724005875600;
			a = a * m + 0.00797404013220415200;
			a = a * m + 0.00985821379021226000;
			a = a * m + 0.00687489687449949900;
			a = a * m + 0.00618901033637687600;
			a = a * m + 0.00879078273952743800;
			a = a * m + 0.01493804489168052600;
			a = a * m + 0.03088514652467120000;
			a = a * m + 0.09657359028116902000;
			a = a * m + 1.38629436111989060000;

			b = 0.00002940789550485985;
			b = b * m + 0.00091418472386591730;
			b = b * m + 0.00594058303753167800;
			b = b * m + 0.01548505166497624000;
			b = b * m + 0.02390896027159248800;
			b = b * m + 0.03012047152276040400;
			b = b * m + 0.03737743141738232600;
			b = b * m + 0.04882803475709983000;
			b = b * m + 0.07031249969639575000;
			b = b * m + 0.12499999999987083000;
			b = b * m + 0.50000000000000000000;

			return a - (b * Math.Log(m));
		}

		#endregion

		#region Exponential Integral

		/// <summary>
		/// Exponential integral
		/// </summary>
		/// <param name="x">The real value for which the integral is to be evaluated.</param>
		public static double Ei(double x)
		{
			// Non-positive x returns 0.
			if (x <= 0.0) return 0.0;

			double s, t;

			// Below 2 the result is γ + ln x plus a rational function of x. Every later branch
			// returns eˣ/x·(1 + (1/x)·s/t), with s and t evaluated in 1/x. Math.Exp overflows to
			// infinity for x above about 709.
			if (x < 2.0)
			{
				s = -5.350447357812543;
				s = s * x + 218.50491688166133;
				s = s * x - 4176.572384826693;
				s = s * x + 55411.76756393557;
				s = s * x - 331338.13311781443;
				s = s * x + 1592627.1633849454;
				t = 1.0;
				t = t * x - 52.505479591128626;
				t = t * x + 1259.6161867867906;
				t = t * x - 17565.495819735348;
				t = t * x + 149306.2117002726;
				t = t * x - 729494.9239640528;
				t = t * x + 1592627.1633849454;
				return EulerConst + Math.Log(x) + x * s / t;
			}
			if (x < 4.0)
			{
				double y = 1.0 / x;

				s = +0.019818085032596897;
				s = s * y - 1.2716456259849176;
				s = s * y - 2.0881603356812284;
				s = s * y + 2.7555445091879367;
				s = s * y - 0.440950704870160;
				s = s * y + 0.046656238059358916;
				s = s * y - 0.0015450426796734852;
				s = s * y + 0.00007059980605299618;

				t = 1.0;
				t = t * y + 1.4764986709149215;
				t = t * y + 0.5629177174822436;
				t = t * y + 0.16990178978793072;
				t = t * y + 0.022916471790342120;
				t = t * y + 0.0044501504397287525;
				t = t * y + 0.00017274396122065214;
				t = t * y + 0.00003953167195549672;
				return Math.Exp(x) * y * (1.0 + y * s / t);
			}
			if (x < 8.0)
			{
				double y = 1.0 / x;

				s = -1.3732153758712087;
				s = s * y - 0.7084559133740839;
				s = s * y + 1.580806855547941;
				s = s * y - 0.2601500427425623;
				s = s * y + 0.029946746941137137;
				s = s * y - 0.0010380860401887440;
				s = s * y + 0.00004371064420753005;
				s = s * y + 0.000002141783679522603;

				t = 1.0;
				t = t * y + 0.85852314236220280;
				t = t * y + 0.44832858228739950;
				t = t * y + 0.07687932158124476;
				t = t * y + 0.024498682410218877;
				t = t * y + 0.00088321659419277970;
				t = t * y + 0.00045909522995113536;
				t = t * y - 0.000004729848351866523;
				t = t * y + 0.000002665195537390710;
				return Math.Exp(x) * y * (1.0 + y * s / t);
			}

			if (x < 16)
			{
				double y = 1.0 / x;

				s = -2.1069346016919166;
				s = s * y + 1.7327338696646881;
				s = s * y - 0.2423619178935842;
				s = s * y + 0.02322724180937566;
				s = s * y + 0.00023728804404931798;
				s = s * y - 0.00008343219561192553;
				s = s * y + 0.000013634087956052505;
				s = s * y - 0.0000003655412321999254;
				s = s * y + 0.000000014649417339759612;
				s = s * y + 0.0000000006176407863710360;

				t = 1.0;
				t = t * y - 0.2298062239901678;
				t = t * y + 0.11050770414740378;
				t = t * y - 0.015665429666307924;
				t = t * y + 0.0027611068508173530;
				t = t * y - 0.00020891480122840484;
				t = t * y + 0.000017085289388076754;
				t = t * y - 0.00000044593117963566865;
				t = t * y + 0.000000013946349303538475;
				t = t * y + 0.0000000006150865933977338;
				return Math.Exp(x) * y * (1.0 + y * s / t);
			}
			if (x < 32)
			{
				double y = 1.0 / x;

				s = -0.24581193676740204;
				s = s * y - 0.14833822533220778;
				s = s * y + 0.07248291795735552;
				s = s * y - 0.013483156873809405;
				s = s * y + 0.001342775069788637;
				s = s * y - 0.00007942465637159712;
				s = s * y + 0.0000026441795189842360;
				s = s * y - 0.00000004239473659313765;

				t = 1.0;
				t = t * y - 0.10442259084438711;
				t = t * y - 0.26764531281014026;
				t = t * y + 0.09695000254621984;
				t = t * y - 0.01601745692712991;
				t = t * y + 0.0014964148992059080;
				t = t * y - 0.00008462452563778485;
				t = t * y + 0.0000027289384034767266;
				t = t * y - 0.00000004239462431819542;
				return Math.Exp(x) * y * (1.0 + y * s / t);
			}
			if (x < 64)
			{
				double y = 1.0 / x;

				s = +0.12125611181054567;
				s = s * y - 0.5823133179043894;
				s = s * y + 0.2348887314557017;
				s = s * y - 0.030400343181132484;
				s = s * y + 0.0015100821468651906;
				s = s * y - 0.000025231370954995714;

				t = 1.0;
				t = t * y - 1.002252150365854;
				t = t * y + 0.2928709694872224;
				t = t * y - 0.03337004338674008;
				t = t * y + 0.0015605448811273888;
				t = t * y - 0.000025231370936032347;
				return Math.Exp(x) * y * (1.0 + y * s / t);
			}

			double w = 1.0 / x;

			s = -0.7657847078286127;
			s = s * w + 0.6886192415566705;
			s = s * w - 0.2132598113545206;
			s = s * w + 0.033461075523841935;
			s = s * w - 0.003076541477344756;
			s = s * w + 0.00017471193164549074;
			s = s * w - 0.0000061037116822741705;
			s = s * w + 0.00000012180327654286520;
			s = s * w - 0.0000000010860761027932903;

			t = 1.0;
			t = t * w - 1.8888028686623086;
			t = t * w + 1.066691687211409;
			t = t * w - 0.27519159823063805;
			t = t * w + 0.039308526882338234;
			t = t * w - 0.003414684558602365;
			t = t * w + 0.00018668443707035555;
			t = t * w - 0.000006345146083130515;
			t = t * w + 0.0000001239754287483207;
			t = t * w - 0.0000000010860761027931265;
			return Math.Exp(x) * w * (1.0 + w * s / t);
		}

		#endregion

		#region Misc

		/// <summary>
		/// Exponential integral
		/// </summary>
		public static double En(double x, int n)
		{
			double result, old;						// Result, old value for convergence comparison
			double ans, bx, dx, fact, pn, psi, r, tern, t, t0, t1;
			double yy, y, z, hk, hkp1;
			int i, nn;
			// Threshold on the numerator above which the continued-fraction terms are rescaled.
			double big = 1.4411518807585588 * Math.Pow(10.0, 17.0);

			// These inputs return 1.0.
			if (n < 0 | x < 0.0 | x > 170.0 | (x == 0.0 & n < 2)) return 1.0;
			// At x = 0 with n ≥ 2 the value is 1/(n−1); n = 3 gives 0.5.
			if (x == 0.0) return 1.0 / (double)(n - 1L);
			if (n == 0) return Math.Exp(-x) / x;
			// For very large n, a short expansion in powers of 1/(x+n)² is used, times
			// e^(−x)/(x+n).
			if (n > 5000)
			{
				z = x + n;
				y = 1.0 / (z * z);
				ans = y * n * (6.0 * x * x - 8.0 * n * x + ((double)n * n));
				ans = y * (ans + n * (n - 2.0 * x));
				ans = y * (ans + n);
				ans = (ans + 1.0) * Math.Exp(-x) / z;
				return ans;
			}

			if (x <= 1.0)
			{
				// psi = −γ − ln x + Σ 1/i for i = 1..n−1.
				psi = -EulerConst - Math.Log(x);

				for (i = 1; i <= n - 1; i++) psi = psi + 1.0 / (double)i;

				z = -x;
				yy = 0;
				t0 = 1.0;
				t1 = 1.0 - (double)n;
				// old starts with the k = 0 term 1/(1−n). That term is skipped for n = 1, where
				// the denominator would be zero.
				old = n == 1 ? 0.0 : (1.0 / t1);

				do
				{
					yy = yy + 1.0;
					t0 = t0 * z / yy;
					t1 = t1 + 1.0;

					// Adds (−x)^k/k!/(k+1−n), skipping the k = n−1 term whose denominator t1 is 0.
					// result holds the size of the latest term relative to the sum and ends the
					// loop below DoubleEps.
					if (t1 != 0) old = old + t0 / t1;

					result = (old != 0.0) ? Math.Abs(t0 / old) : 1.0;
				}
				while (result >= DoubleEps);

				result = 1.0;
				// result becomes (−x)^(n−1)/(n−1)!, the factor multiplying psi.
				for (i = 1; i <= n - 1; i++) result = result * z / (double)i;
				ans = psi * result - old;
				return ans;
			}

			nn = 1;
			pn = 1.0;
			t = x;
			fact = 1.0;
			tern = x + n;
			ans = fact / tern;
			do
			{
				nn++;
				// Odd steps use partial numerator 1 and denominator n + (nn−1)/2; even steps use x
				// and nn/2. pn and fact are the previous and current numerators, and t and tern
				// the matching denominators.
				if ((nn & 0x0001) == 0x0001)
				{
					hk = 1.0;
					hkp1 = n + 0.5 * (nn - 1);
				}
				else
				{
					hk = x;
					hkp1 = 0.5 * nn;
				}
				r = fact * hk + pn * hkp1;
				dx = tern * hk + t * hkp1;
				if (dx != 0)
				{
					bx = r / dx;
					// result is the relative change between successive convergents; a zero
					// denominator forces another step.
					result = Math.Abs((ans - bx) / bx);
					ans = bx;
				}
				else result = 1.0;

				pn = fact;
				fact = r;
				t = tern;
				tern = dx;
				// In a do-while, continue jumps to the loop test. The rescaling below divides all
				// four terms by big, which leaves the convergent ratio unchanged and keeps the
				// values from overflowing.
				if (Math.Abs(r) <= big) continue;
				pn = pn / big;
				fact = fact / big;
				t = t / big;
				tern = tern / big;
			}
			while (result >= DoubleEps);

			// The continued fraction omits the e^(−x) factor, so it is applied once at the end.
			ans = ans * Math.Exp(-x);
			return ans;
		}

		#endregion
	}
}
