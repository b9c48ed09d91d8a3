/*
 * Comparer that sorts users into three tiers: reviewers first, then users who requested reviewer
 * status, then everyone else. Users in the same tier compare as equal.
 */
using System.Web.Mvc;
using ZalmeTra.App.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Criterion;
using ZalmeTra.App.ViewModels;
using System.Data.SqlClient;
using System.Collections;


namespace ZalmeTra.App.Helpers
{
    public class CompareReviewerStatus : IComparer<User>
    {
        /// <summary>
        /// A flag counts only when it equals true. Example: s1 has requested and s2 is a reviewer,
        /// so the result is 1 and s2 sorts ahead.
        /// </summary>
        public int Compare(User s1, User s2)
        {
            if (s1.Reviewer == true)
            {
                if (s2.Reviewer == true)
                    return 0;
                else
                    return -1;
            }
            else if (s1.ReviewerRequested == true)
            {
                if (s2.Reviewer == true)
                    return 1;
                else if (s2.ReviewerRequested == true)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (s2.Reviewer == true)
                    return 1;
                else if (s2.ReviewerRequested == true)
                    return 1;
                else
                    return 0;
            }
        }
    }
}
