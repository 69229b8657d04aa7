/*
 * Groups the name-value pairs read for a single memory module instance.
 */
using System.Collections.Generic;

namespace RamBench.Models
{
    public class OneRam
    {
        public OneRam()
        {
            RamData = new List<ActualInfo>();
        }

        public List<ActualInfo> RamData { get; set; }
    }
}
