/*
 * Collects one OneRam per memory module that GetRamInfo finds.
 */
using System.Collections.Generic;



namespace RamBench.Models
{
    public class RamInfoModel
    {
        public List<OneRam> Rams = new List<OneRam>();
        public RamInfoModel()
        {
            Rams = new List<OneRam>();
        }
    }
}
