using System;

namespace Linguistics
{
	/// <summary>
	/// The beta-inverse function the scorers use: for a count of hits out of a number of tries it
	/// gives the rate of hits that is reached with 95% confidence, i.e. the 5% quantile of the
	/// Beta(hits + 1, tries - hits + 1) distribution. It lies in [0..1] and grows both with the
	/// rate of hits and with the number of tries that back it.
	/// </summary>
	public static class BetaInvFunction
	{
		private const double confidence = 0.05;

		public static double BetaInv(int hits, int tries)
		{
			if (tries <= 0 || hits <= 0)
				return 0;
			if (hits > tries)
				hits = tries;
			double a = hits + 1;
			double b = tries - hits + 1;
			// bisection: the regularized incomplete beta grows monotonically with x
			double low = 0, high = 1;
			for (int i = 0; i < 60; i++)
			{
				double mid = (low + high) / 2;
				if (RegularizedIncompleteBeta(mid, a, b) < confidence)
					low = mid;
				else
					high = mid;
			}
			return (low + high) / 2;
		}

		/// <summary>I_x(a, b), by its continued fraction (Lentz's method).</summary>
		private static double RegularizedIncompleteBeta(double x, double a, double b)
		{
			if (x <= 0)
				return 0;
			if (x >= 1)
				return 1;
			double front = Math.Exp(LogGamma(a + b) - LogGamma(a) - LogGamma(b) + a * Math.Log(x) + b * Math.Log(1 - x));
			// the fraction converges fast only below the mean; use the symmetry otherwise
			if (x > (a + 1) / (a + b + 2))
				return 1 - RegularizedIncompleteBeta(1 - x, b, a);
			const double tiny = 1e-30;
			double f = 1, c = 1, d = 0;
			for (int i = 0; i <= 300; i++)
			{
				int m = i / 2;
				double numerator;
				if (i == 0)
					numerator = 1;
				else if (i % 2 == 0)
					numerator = m * (b - m) * x / ((a + 2 * m - 1) * (a + 2 * m));
				else
					numerator = -((a + m) * (a + b + m) * x) / ((a + 2 * m) * (a + 2 * m + 1));
				d = 1 + numerator * d;
				if (Math.Abs(d) < tiny)
					d = tiny;
				d = 1 / d;
				c = 1 + numerator / c;
				if (Math.Abs(c) < tiny)
					c = tiny;
				double cd = c * d;
				f *= cd;
				if (Math.Abs(1 - cd) < 1e-12)
					break;
			}
			return front * (f - 1) / a;
		}

		/// <summary>Lanczos approximation of ln(Gamma(x)) for x > 0.</summary>
		private static double LogGamma(double x)
		{
			double[] coefficients = { 76.18009172947146, -86.50532032941677, 24.01409824083091,
				-1.231739572450155, 0.1208650973866179e-2, -0.5395239384953e-5 };
			double y = x;
			double tmp = x + 5.5;
			tmp -= (x + 0.5) * Math.Log(tmp);
			double series = 1.000000000190015;
			foreach (double coefficient in coefficients)
				series += coefficient / ++y;
			return -tmp + Math.Log(2.5066282746310005 * series / x);
		}
	}
}
