/*
 * Treats two rankings as equal when their round, submission and reviewer ids all match. The hash
 * XORs those same three ids, so equal rankings always hash alike.
 */
using System.Collections.Generic;

using ZalmeTra.App.Models;

namespace ZalmeTra.App.Helpers
{
    public class DistinctRankingComparer : IEqualityComparer<SubmissionRanking>
    {
        public bool Equals(SubmissionRanking x, SubmissionRanking y)
        {
            return x.Round.Id == y.Round.Id
                && x.Submission.Id == y.Submission.Id
                && x.Reviewer.Id == y.Reviewer.Id;
        }

        public int GetHashCode(SubmissionRanking obj)
        {
            return obj.Round.Id.GetHashCode() ^ obj.Submission.Id.GetHashCode() ^ obj.Reviewer.Id.GetHashCode();
        }
    }
}
