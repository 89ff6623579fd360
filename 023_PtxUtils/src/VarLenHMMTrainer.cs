/*
 * Accumulates expected counts from the forward and backward passes of a VarLenHMM over one
 * observation sequence per Train call. ResultHMM then divides the running sums into a new model's
 * start, transition, emission and end values. Train can be called many times before ResultHMM,
 * because the counts are only ever added to.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PtxUtils
{
    public class VarLenHMMTrainer
    {
        private int nx;
        private int no;
        private float[,] na;
        private float[,] nb;
        private float[] nstart;
        private float[] nend;
        private float[] statetot;
        private float numobs;
        /// <summary>
        /// Per-observation lengths; they are passed unchanged into the result model and offset the
        /// alpha2 column read for each emission.
        /// </summary>
        private readonly int[] lo;

        public VarLenHMMTrainer(int nx, int no, int[] lo)
        {
            this.nx = nx;
            this.no = no;
            this.lo = lo;
            na = new float[nx,nx];
            nb = new float[nx,no];
            nstart = new float[nx];
            nend = new float[nx];
            statetot = new float[nx];
        }

        public bool Train(VarLenHMM hmm, IReadOnlyList<int>[] obss, IReadOnlyList<int>[] obse)
        {
            int len = obss.Length;
            hmm.Forward(obse, out float[,] alpha, out float[,] beta);
            hmm.Backward(obss, out float[,] alpha2, out float[,] beta2);
            float total = 0f;
            for (int i = 0; i < nx; i++)
            {
                // The sum of beta2 at position 0, weighted by the start values, normalises every
                // count added below.
                total += beta2[i, 0] * hmm.Start[i];
            }
            // A zero total adds nothing and returns false, which also keeps the divisions below
            // from dividing by zero.
            if (total == 0f)
            {
                return false;
            }
            for (int j = 0; j < nx; j++)
            {
                nstart[j] += beta[j, 0] * beta2[j, 0] / total;
                nend[j] += alpha[j, len - 1] * alpha2[j, len - 1] / total;
            }
            for (int k = 0; k < nx; k++)
            {
                float stateSum = 0f;
                for (int l = 0; l < len; l++)
                {
                    stateSum += beta[k, l] * beta2[k, l];
                }
                stateSum /= total;
                for (int m = 1; m < len; m++)
                {
                    for (int n = 0; n < nx; n++)
                    {
                        na[k, n] += alpha[k, m - 1] * hmm.A[k, n] * beta2[n, m] / total;
                    }
                }
                for (int pos = 0; pos < len; pos++)
                {
                    for (int idx = 0; idx < obss[pos].Count; idx++)
                    {
                        int obs = obss[pos][idx];
                        // alpha2 is read at pos + lo[obs] - 1, so an observation with lo 3 at pos
                        // 2 reads column 4.
                        nb[k, obs] += beta[k, pos] * hmm.B[k, obs] * alpha2[k, pos + lo[obs] - 1] / total;
                    }
                }
                statetot[k] += stateSum;
            }
            // Counts the accepted sequences; ResultHMM divides the start counts by it.
            numobs += 1f;
            return true;
        }

        public VarLenHMM ResultHMM()
        {
            float[] start = new float[nx];
            float[,] trans = new float[nx, nx];
            float[,] emit = new float[nx, no];
            float[] end = new float[nx];
            for (int i = 0; i < nx; i++)
            {
                start[i] = nstart[i] / numobs;
                // States whose total is zero keep all-zero transition, emission and end rows,
                // though their start value is still set.
                if (statetot[i] != 0f)
                {
                    for (int j = 0; j < nx; j++)
                    {
                        trans[i, j] = na[i, j] / statetot[i];
                    }
                    for (int k = 0; k < no; k++)
                    {
                        emit[i, k] = nb[i, k] / statetot[i];
                    }
                    end[i] = nend[i] / statetot[i];
                }
            }
            return new VarLenHMM(trans, emit, lo, start, end);
        }
    }
}
