/*
 * Lists the round's submissions that are in none of the round's groups, and hides the whole
 * control when there are none. OnLoad flattens the submissions of Round.Groups and keeps each
 * Round.Submissions entry whose Submission.Id matches none of them. It orders them by last name,
 * then first name, and passes the list through SortSubmissions, which uses the SortColumn and
 * SortDirection set on the control. The protected helpers build header and cell HTML for each
 * RepeaterItem. Each optional header helper tests the same grant condition as its cell helper, so
 * header and row cell counts match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Models;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Controls
{
	public partial class UnassignedSubmissions : GmControl
	{
		/// <summary>
		/// Form objects scanned for rank-sheet columns; only read when ShowRankSheetColumns is
		/// true.
		/// </summary>
		public List<FormObjectBase> Objects { get; set; }
		public Round Round { get; set; }

		public string SortColumn { get; set; }
		public SortDirection SortDirection { get; set; }
		public bool AllowSorting { get; set; }
		public bool ShowRankSheetColumns { get; set; }

		public UnassignedSubmissions()
		{
			// Sorting links are on by default; when turned off, ColumnHeader returns the bare
			// title.
			AllowSorting = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			var assignedSubmissions = Round.Groups.SelectMany(g => g.Submissions).ToList();
			// Matching is by Submission.Id, not by object reference. A submission is unassigned
			// only if no group entry carries the same id.
			var unassignedSubmissions = Round.Submissions.Where(s => 
				!assignedSubmissions.Any(ss => ss.Submission.Id == s.Submission.Id))
				.OrderBy(s => s.Submission.CreatedFor.LastName)
				.ThenBy(s => s.Submission.CreatedFor.FirstName);
			// The query is deferred; ToList runs the filter and both name orderings here.
			if (unassignedSubmissions.ToList().Count > 0)
			{
				// The last-name/first-name order survives only when SortColumn matches no known
				// key, because SortSubmissions then returns the list unchanged.
				rptSubmissions.DataSource = SortSubmissions(unassignedSubmissions.ToList());
				rptSubmissions.DataBind();
			}
			else
			{
				Visible = false;
			}
		}

		protected string ColumnHeader(string columnTitle, string sortColumn)
		{
			// The three placeholders (grant id, column key, direction) are filled in one of the
			// branches below.
			var url = GetWebRoot() + "/Rounds/List.aspx?grantId={0}&layout=column&sortColumn={1}&sortDirection={2}";
			var imageClass = "sort-both";
			// On the active column the link flips direction. For example, if "title" is sorted
			// ascending, the link asks for "desc" and the class is "sort-up", so each click
			// toggles the order.
			if (sortColumn == SortColumn)
			{
				if (SortDirection == SortDirection.Ascending)
				{
					url = string.Format(url, Round.Grant.Id, sortColumn, "desc");
					imageClass = "sort-up";
				}
				else
				{
					url = string.Format(url, Round.Grant.Id, sortColumn, "asc");
					imageClass = "sort-down";
				}
			}
			else
			{
				// Inactive columns always link to ascending with the neutral "sort-both" class.
				url = string.Format(url, Round.Grant.Id, sortColumn, "asc");
			}

			if (AllowSorting)
				return string.Format("<a href=\"{0}\" class=\"{1}\">{2}</a>", url, imageClass, columnTitle);

			return columnTitle;
		}

		protected string ResearchCategoryHeader()
		{
			var header = string.Empty;
			// The case-insensitive "Scholars" test is repeated in ResearchCategoryColumn, so the
			// header and its cells appear together.
			if (Round.Grant.GrantType != null && Round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
			{
				header += "<th>";
				header += ColumnHeader("Res. Cat.", "researchcategory");
				header += "</th>";
			}
			return header;
		}

		protected string GrantTypeHeader()
		{
			var header = string.Empty;
			if (Round.Grant.ShowGrantType)
			{
				header += "<th>";
				header += ColumnHeader("Grant Type", "granttype");
				header += "</th>";
			}
			return header;
		}

		protected string GrantPercentHeader()
		{
			var header = string.Empty;
			if (Round.Grant.ShowGrantPercent)
			{
				header += "<th>";
				header += ColumnHeader("Grant %", "grantpercent");
				header += "</th>";
			}
			return header;
		}

		protected string AdditionalHeaders()
		{
			var header = string.Empty;
			if (ShowRankSheetColumns)
			{
				// One header per rank-sheet object, in Objects order. AdditionalColumns walks the
				// same list with the same test, so cells stay under their headers.
				foreach (IFormObject iFormObject in Objects)
				{
					if (FormObjectHelper.IsForRankSheet(iFormObject) && ShowRankSheetColumns)
					{
						header += "<th>";
						header += FormObjectHelper.LabelText(iFormObject);
						header += "</th>";
					}
				}
			}
			return header;
		}

		protected string ResearchCategoryColumn(RepeaterItem item)
		{
			var researchCategoryColumn = string.Empty;
			if (Round.Grant.GrantType != null && Round.Grant.GrantType.Name.Equals("Scholars", StringComparison.CurrentCultureIgnoreCase))
				researchCategoryColumn += "<td>" + HttpUtility.HtmlEncode(((RoundSubmission)item.DataItem).Submission.ResearchCategory) + "</td>";
			return researchCategoryColumn;
		}

		protected string GrantTypeColumn(RepeaterItem item)
		{
			var grantTypeColumn = string.Empty;
			if (Round.Grant.ShowGrantType)
				grantTypeColumn += "<td>" + HttpUtility.HtmlEncode(((RoundSubmission)item.DataItem).Submission.GrantType) + "</td>";
			return grantTypeColumn;
		}

		protected string GrantPercentColumn(RepeaterItem item)
		{
			var grantPercentColumn = string.Empty;
			if (Round.Grant.ShowGrantPercent)
				grantPercentColumn += "<td>" + HttpUtility.HtmlEncode(((RoundSubmission)item.DataItem).Submission.GrantPercent) + "</td>";
			return grantPercentColumn;
		}

		protected string AdditionalColumns(RepeaterItem item)
		{
			var submission = ((RoundSubmission)item.DataItem).Submission;
			var additionalColumns = string.Empty;
			if (ShowRankSheetColumns)
			{
				foreach (IFormObject iFormObject in this.Objects)
				{
					if (FormObjectHelper.IsForRankSheet(iFormObject))
					{
						additionalColumns += "<td>";
						// The value is looked up by form object id. When there is no value, the
						// cell is still emitted empty, so the row keeps its column count.
						var value = submission.Values.FirstOrDefault(x => x.Object.Id == iFormObject.Id);
						if (value != null)
						{
							// Date objects with a date render as MM/dd/yyyy. A date object with no
							// date falls through to the encoded StringValue.
							if (iFormObject is DateObject && value.DateTimeValue.HasValue)
								additionalColumns += value.DateTimeValue.Value.ToString("MM/dd/yyyy");
							else
								additionalColumns += HttpUtility.HtmlEncode(value.StringValue);
						}
						additionalColumns += "</td>";
					}
				}
			}
			return additionalColumns;
		}

		protected string RoundSubmissionId(RepeaterItem item)
		{
			return ((RoundSubmission)item.DataItem).Id.ToString();
		}

		protected string RoundNumber(RepeaterItem item)
		{
			return ((RoundSubmission)item.DataItem).Round.Number.ToString();
		}

		protected string EditRoundSubmissionUrl(RepeaterItem item)
		{
			// Links by the RoundSubmission's own Id, not by the inner Submission's Id.
			return GetWebRoot() + "/mvc/RoundSubmissions/Edit/" + ((RoundSubmission)item.DataItem).Id.ToString();
		}

		protected string SubmitterName(RepeaterItem item)
		{
			return ((RoundSubmission)item.DataItem).Submission.CreatedFor.FullNameAndDegrees;
		}

		protected string AcademicRank(RepeaterItem item)
		{
			return ((RoundSubmission)item.DataItem).Submission.CreatedFor.AcademicRank;
		}

		protected string Department(RepeaterItem item)
		{
			var roundSubmission = ((RoundSubmission)item.DataItem);
			// A null department yields an empty string, the same key SortSubmissions uses for
			// "department", so blank cells sort first ascending.
			if (roundSubmission.Submission.CreatedFor.Department != null)
				return roundSubmission.Submission.CreatedFor.Department.Name;
			return string.Empty;
		}

		protected string DepartmentChief(RepeaterItem item)
		{
			var roundSubmission = ((RoundSubmission)item.DataItem);
			if (roundSubmission.Submission.CreatedFor.Department != null)
				return roundSubmission.Submission.CreatedFor.Department.ChiefFullName;
			return string.Empty;
		}

		protected string Title(RepeaterItem item)
		{
			return ((RoundSubmission)item.DataItem).Submission.Title;
		}

		protected string GrantType(RepeaterItem item)
		{
			return ((RoundSubmission)item.DataItem).Submission.GrantType;
		}

		protected string GrantPercent(RepeaterItem item)
		{
			return ((RoundSubmission)item.DataItem).Submission.GrantPercent;
		}

		/// <summary>
		/// sort a list of round submissions
		/// </summary>
		/// <param name="submissions">The list of round submissions to sort</param>
		/// <returns>A sorted list - primary sort on the selected column, secondary sort on the submitter's name</returns>
		IEnumerable<RoundSubmission> SortSubmissions(List<RoundSubmission> submissions)
		{
			// Maps the lowercase column key from the sort URL to a sort key. Any other key,
			// including null, leaves this null.
			Func<RoundSubmission, object> orderByFunc = null;

			if (SortColumn == "name")
			{
				orderByFunc = x => x.Submission.CreatedFor.FullNameAndDegrees;
			}
			else if (SortColumn == "academicrank")
			{
				orderByFunc = x => x.Submission.CreatedFor.AcademicRank;
			}
			else if (SortColumn == "department")
			{
				orderByFunc = x => x.Submission.CreatedFor.Department != null ? x.Submission.CreatedFor.Department.Name : string.Empty;
			}
			else if (SortColumn == "departmentchief")
			{
				orderByFunc = x => x.Submission.CreatedFor.Department != null ? x.Submission.CreatedFor.Department.ChiefFullName : string.Empty;
			}
			else if (SortColumn == "title")
			{
				orderByFunc = x => x.Submission.Title;
			}
			else if (SortColumn == "researchcategory")
			{
				orderByFunc = x => x.Submission.ResearchCategory;
			}
			else if (SortColumn == "granttype")
			{
				orderByFunc = x => x.Submission.GrantType;
			}
			else if (SortColumn == "grantpercent")
			{
				orderByFunc = x => x.Submission.GrantPercent;
			}
			else if (SortColumn == "averageranking")
			{
				orderByFunc = x => x.AverageRanking;
			}
			else if (SortColumn == "overallranking")
			{
				orderByFunc = x => x.OverallRanking;
			}

			//if the sort column map threw up a null then we can't sort, just return the original list
			if (orderByFunc == null)
				return submissions;

			// Ties are always broken by full name ascending, even when the primary order is
			// descending. For example, with "title" descending, two submissions with the same
			// title still appear in name order.
			return (SortDirection == SortDirection.Ascending) ? submissions.OrderBy(orderByFunc).ThenBy((RoundSubmission x) => x.Submission.CreatedFor.FullNameAndDegrees) : submissions.OrderByDescending(orderByFunc).ThenBy((RoundSubmission x) => x.Submission.CreatedFor.FullNameAndDegrees);
		}
	}
}
