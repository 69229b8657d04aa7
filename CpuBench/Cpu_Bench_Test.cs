/*
 * Runs a fixed CPU benchmark and turns its wall-clock time into a score. MainTest runs SumRootN in
 * parallel for roots 2 to 599, which is 598 calls, times the whole batch and writes the score into
 * both Globals.score and the returned result. Each SumRootN call also adds one to the shared
 * Globals.counter under a lock.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using CpuBench.Models;

namespace CpuBench
{
    public class Cpu_Bench_Test
    {
        private static readonly object counterLock = new object();

        /// <summary>
        /// Sums the root-th root of every integer from 1 to 9,999,999, computed as
        /// exp(log(i)/root). The lock keeps increments from the parallel workers from being lost.
        /// </summary>
        static double SumRootN(int root)
        {
            double result = 0;
            for (int i = 1; i < 10000000; i++)
            {
                result += Math.Exp(Math.Log(i) / root);
            }
            System.Threading.Thread.Sleep(250);
            lock (counterLock)
            {
                Globals.counter++;
            }
            return result;
        }
        public BenchResultModel MainTest()
        {
            BenchResultModel result = new BenchResultModel();
            Stopwatch sw;
            try
            {
                sw = Stopwatch.StartNew();
                Parallel.For(2, 600, i =>
                {
                    SumRootN(i);
                });
                // Seconds briefly holds milliseconds so the score below is computed from them.
                result.Seconds = sw.ElapsedMilliseconds;
                result.Date = DateTime.Now;
                // Integer math on milliseconds. For example, 40000 ms gives 40000/4 = 10000, then
                // 500000 - 10000 = 490000, then /10 = 49000. A run of 2,000,000 ms or more gives a
                // score of 0 or less, which is raised to 1.
                Globals.score = (500000 - (result.Seconds / 4)) / 10;
                if (Globals.score <= 0)
                {
                    Globals.score = 1;
                }
                result.FinalScore = Globals.score;
                result.Seconds = sw.ElapsedMilliseconds / 1000;
                sw.Stop();
            }
            catch
            {
                result.Seconds = -1;
                result.FinalScore = -900;
            }
            return result;
        }
    }
}
