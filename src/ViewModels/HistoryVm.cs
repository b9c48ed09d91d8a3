/*
 * Carries a person's name, degrees, rank and department together with their history entries for
 * display.
 */
using System.Collections.Generic;
using System.Web;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.ViewModels
{
    public class HistoryVm
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Degrees { get; set; }
        public string AcademicRank { get; set; }
        public string Department { get; set; }
        public List<HistoryItemVm> HistoryItems { get; set; }

        /// <summary>
        /// HistoryItems starts as an empty list so views can enumerate it without a null check.
        /// </summary>
        public HistoryVm()
        {
            HistoryItems = new List<HistoryItemVm>();
        }
    }
}
