/*
 * Holds start and end thresholds for the normal, double and triple levels, plus a disconnect time
 * in seconds and the starting level, as data-contract settings.
 */
using System.Runtime.Serialization;

namespace IPLib
{
    [DataContract]
    public class MultipleLostRange
    {
        [DataMember(Name = "normal_start")]
        public int NormalMinimum { get; set; }

        /// <summary>
        /// The default ranges overlap: double starts at 3 while normal ends at 5, and triple starts
        /// at 15 while double ends at 20.
        /// </summary>
        [DataMember(Name = "normal_end")]
        public int NormalMaximum { get; set; } = 5;

        [DataMember(Name = "double_start")]
        public int DoubleMinimum { get; set; } = 3;

        [DataMember(Name = "double_end")]
        public int DoubleMaximum { get; set; } = 20;

        [DataMember(Name = "triple_start")]
        public int TripleMinimum { get; set; } = 15;

        [DataMember(Name = "triple_end")]
        public int TripleMaximum { get; set; } = 70;

        [DataMember(Name = "disconnect_time")]
        public int TimeoutSecond { get; set; } = 5;

        [DataMember(Name = "init")]
        public MultipleType StartMultiple { get; set; } = MultipleType.Haploid;
    }
}
