/*
 * Holds one property name and its value as text, both empty until set.
 */
namespace RamBench.Models
{
    public class ActualInfo
    {
        public ActualInfo()
        {
            Description = string.Empty;
            Value = string.Empty;
        }

        public string Description { get; set; }
        public string Value { get; set; }
    }
}
