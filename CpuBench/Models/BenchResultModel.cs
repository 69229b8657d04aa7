/*
 * Holds one benchmark outcome. MainTest sets Seconds to -1 and FinalScore to -900 when the run
 * throws.
 */
using System;

namespace CpuBench.Models
{
    public class BenchResultModel
    {
        public BenchResultModel()
        {
            Seconds = 0;
            Date = DateTime.UtcNow;
            FinalScore = 0;
        }
        public long Seconds { get; set; }
        public DateTime Date { get; set; }
        public double FinalScore { get; set; }
    }
}
