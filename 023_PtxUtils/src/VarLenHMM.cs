namespace PtxUtils
{
	/// <summary>
	/// A hidden Markov model whose observations span a variable number of positions: observation o covers lo[o]
	/// positions. A sequence is given per position as the observations starting there (for <see cref="Backward"/>)
	/// or ending there (for <see cref="Forward"/>).
	/// </summary>
	public class VarLenHMM
	{
		private readonly int[] lo;

		public VarLenHMM(float[,] a, float[,] b, int[] lo, float[] start, float[] end)
		{
			A = a;
			B = b;
			this.lo = lo;
			Start = start;
			End = end;
		}

		/// <summary>Transition probabilities, A[from, to].</summary>
		public float[,] A { get; }

		/// <summary>Emission probabilities, B[state, observation].</summary>
		public float[,] B { get; }

		public float[] Start { get; }

		public float[] End { get; }

		private int States => Start.Length;

		/// <summary>
		/// Forward pass. entering[k, t]: probability of the observations before t, entering state k at t;
		/// emitted[k, t]: probability of the observations up to and including t, the last one emitted from k.
		/// </summary>
		public void Forward(System.Collections.Generic.IReadOnlyList<int>[] obsEndingAt, out float[,] emitted, out float[,] entering)
		{
			int len = obsEndingAt.Length, nx = States;
			emitted = new float[nx, len];
			entering = new float[nx, len];
			for (int t = 0; t < len; t++)
			{
				for (int k = 0; k < nx; k++)
				{
					if (t == 0)
						entering[k, 0] = Start[k];
					else
					{
						float sum = 0f;
						for (int j = 0; j < nx; j++)
							sum += emitted[j, t - 1] * A[j, k];
						entering[k, t] = sum;
					}
				}
				for (int k = 0; k < nx; k++)
				{
					float sum = 0f;
					foreach (int o in obsEndingAt[t])
					{
						int begin = t - lo[o] + 1;
						if (begin >= 0)
							sum += entering[k, begin] * B[k, o];
					}
					emitted[k, t] = sum;
				}
			}
		}

		/// <summary>
		/// Backward pass. afterEmit[k, t]: probability of the observations after t, given state k emitted one ending
		/// at t; atStart[k, t]: probability of the observations from t on, given state k is entered at t.
		/// </summary>
		public void Backward(System.Collections.Generic.IReadOnlyList<int>[] obsStartingAt, out float[,] afterEmit, out float[,] atStart)
		{
			int len = obsStartingAt.Length, nx = States;
			afterEmit = new float[nx, len];
			atStart = new float[nx, len];
			for (int t = len - 1; t >= 0; t--)
			{
				for (int k = 0; k < nx; k++)
				{
					if (t == len - 1)
						afterEmit[k, t] = End[k];
					else
					{
						float sum = 0f;
						for (int j = 0; j < nx; j++)
							sum += A[k, j] * atStart[j, t + 1];
						afterEmit[k, t] = sum;
					}
				}
				for (int k = 0; k < nx; k++)
				{
					float sum = 0f;
					foreach (int o in obsStartingAt[t])
					{
						int last = t + lo[o] - 1;
						if (last < len)
							sum += B[k, o] * afterEmit[k, last];
					}
					atStart[k, t] = sum;
				}
			}
		}
	}
}
