using System.Collections.Generic;

namespace ZalmeTra.App.ViewModels
{

    public class RankWeightsVm

    {

        /// <summary>
        /// GroupId is the only numeric id here. The other view models carry ids as strings.
        /// </summary>
        public int GroupId { get; set; }

        public bool WeightedRanking { get; set; }

        public List<RankWeightVm> Weights { get; set; }



        /// <summary>
        /// Lists start empty so views and model binding can add to them without null checks.
        /// </summary>
        public RankWeightsVm()

        {

            Weights = new List<RankWeightVm>();

        }

    }
}
