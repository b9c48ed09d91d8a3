/*
 * Plain view models that carry form data between views and controllers. Identifiers and numbers
 * are held as strings, in the form they are posted. Each collection is created in the constructor,
 * so it is not null on a new instance.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{

    public class RankWeightVm

    {

        public string Id { get; set; }

        public string Position { get; set; }

        public string Weight { get; set; }

    }



    public class RankWeightsVm

    {

        public int GroupId { get; set; }

        public bool WeightedRanking { get; set; }

        public List<RankWeightVm> Weights { get; set; }



        /// <summary>
        /// Weights starts empty, so callers can add to it without a null check.
        /// </summary>
        public RankWeightsVm()

        {

            Weights = new List<RankWeightVm>();

        }

    }



    public class DynamicReportVm

    {

        public string Id { get; set; }

        public string Title { get; set; }

        public bool UniqueRowsOnly { get; set; }

        public bool Saved { get; set; }
        public List<DynamicReportExpressionVm> Expressions { get; set; }

        public List<DynamicReportColumnVm> Columns { get; set; }



        /// <summary>
        /// Both lists start empty, so a new report can be built up item by item.
        /// </summary>
        public DynamicReportVm()

        {

            Expressions = new List<DynamicReportExpressionVm>();

            Columns = new List<DynamicReportColumnVm>();

        }

    }
    public class BulkRankSubmissionRankingsVm

    {

        public string RoundId { get; set; }

        public string GroupId { get; set; }

        public string ActsAsUserId { get; set; }

        public bool AllowTies { get; set; }

        public bool RankBasedReview { get; set; }

        public bool ScoreBasedReview { get; set; }

        public List<BulkRankSubmissionRankingItemVm> Rankings { get; set; }



        /// <summary>
        /// Rankings starts empty for the same reason.
        /// </summary>
        public BulkRankSubmissionRankingsVm()

        {

            Rankings = new List<BulkRankSubmissionRankingItemVm>();

        }

    }
}
