/*
 * Form data for a round's ranking settings, held as strings apart from AllowTies, plus MVC
 * select-list items for ranking methods and allow-ties choices. Both lists start empty, never
 * null.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{
    public class RoundVm
    {
        public string Id { get; set; }
        public string RankingMethod { get; set; }
        public string RankingMinimum { get; set; }
        public bool AllowTies { get; set; }
        public string DueDate { get; set; }
        public List<SelectListItem> RankingMethods { get; set; }
        public List<SelectListItem> AllowTiesOptions { get; set; }

        public RoundVm()
        {
            RankingMethods = new List<SelectListItem>();
            AllowTiesOptions = new List<SelectListItem>();
        }
    }
}
