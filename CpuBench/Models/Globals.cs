/*
 * Static state shared across threads: counter counts finished SumRootN calls, and score keeps the
 * latest benchmark score.
 */
namespace CpuBench.Models
{
    public static class Globals
    {
        public static int counter { get; set; }
        public static long score { get; set; }
    }
}
