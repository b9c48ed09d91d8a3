/*
 * Drives the site through a browser helper, as an administrator or a signed-in applicant, seeds
 * rows directly with SQL through Db, and reads results back from the database; the last tests
 * check grant rules on model objects without the site. Each site test creates its own rows under a
 * distinct name prefix, so filters and row lookups pick out its rows among whatever else the
 * database holds. Pages are chained: each Post is given the page it is sent from and only the
 * fields that change, so the rest are expected to come from that page. The private helpers build
 * posted field sets and read generated control names out of the returned HTML for row and panel
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// Grants, grant types, organizational units, departments and thematic centers, through the
    /// running site; then the rules those pages rest on.
    /// </summary>
    [Collection("Site")]
    public class GrantsTests
    {
        /// <summary>
        /// Seeds three grants, each with one application form: Alpha is open now, Beta's period
        /// ended in the past, and Gamma is open but has AdminActive 'No'. Alpha's form also gets a
        /// drop-down object, a field and two choices, so the duplicate can be checked for copied
        /// choices.
        /// </summary>
        [Fact]
        public void AdministratorListsFiltersExpandsDuplicatesAndDeletesGrants()
        {
            var open = AddGrant("Grants Alpha", DateTime.Now.AddDays(-1), DateTime.Now.AddDays(30), "Yes", "Yes");
            var closed = AddGrant("Grants Beta", new DateTime(2020, 1, 1), new DateTime(2020, 3, 1), "Yes", "Yes");
            var inactive = AddGrant("Grants Gamma", DateTime.Now.AddDays(-1), DateTime.Now.AddDays(10), "No", "Yes");
            // AddGrant inserts exactly one form per grant, so this query has a single row to
            // return.
            var formId = Db.Scalar("select FormId from Gm_Forms where GrantId = @p0", open);
            // The returning clause hands the new key back through Db.Scalar, and that key becomes
            // the parent of the next insert.
            var objectId = Db.Scalar("insert into Gm_Objects (ObjectType, Name, Position, FormId, Properties) values ('DropDownObject', 'Color', 1, @p0, '{}') returning ObjectId", formId);
            var fieldId = Db.Scalar("insert into Gm_Fields (FieldType, \"Key\", Name, ObjectId, Properties) values ('DropDownField', 'color', 'Color', @p0, '{}') returning FieldId", objectId);
            // Both choice rows go in with one statement; @p0 appears twice and binds the same
            // field id both times.
            Db.Scalar("insert into Gm_Choices (FieldId, Text, Position, Active) values (@p0, 'Red', 1, true), (@p0, 'Blue', 2, true)", fieldId);

            var browser = Browser.Admin();
            // The default list shows Alpha but leaves out Gamma, whose AdminActive is 'No'.
            // Alpha's panel links to the form builder and to applications by form id, and to
            // rounds, edit and the preview script by grant id.
            var list = browser.Get("/Grants/List.aspx");
            Assert.Contains("Grants Alpha", list.Html);
            Assert.DoesNotContain("Grants Gamma", list.Html);
            Assert.Contains("href=\"/Forms/Build.aspx?formId=" + formId + "\"", list.Html);
            Assert.Contains("href=\"/Applications/List.aspx?formId=" + formId + "\"", list.Html);
            Assert.Contains("href=\"/Rounds/List.aspx?grantId=" + open + "\"", list.Html);
            Assert.Contains("href=\"/Grants/Edit.aspx?grantId=" + open + "\"", list.Html);
            Assert.Contains("onclick=\"previewCall(" + open + ")\"", list.Html);

            // The All status with the prefix filter and end date descending: Alpha ends in 30
            // days, Gamma in 10, Beta in the past, so first appearances come in that order.
            // Distinct keeps each name's first appearance, because a name can occur more than once
            // in a panel.
            var all = browser.Post(list, new Dictionary<string, string> { { "ddlStatus", "All" }, { "tbGrantName", "Grants " }, { "ddlSortColumn", "ApplicationEndDate" }, { "ddlSortDirection", "Desc" } }, "btnFilterGrants");
            Assert.Equal(new[] { "Alpha", "Gamma", "Beta" }, Regex.Matches(all.Html, @"Grants (Alpha|Beta|Gamma)").Cast<Match>().Select(m => m.Groups[1].Value).Distinct());
            // Beta is listed under All, but its name div carries name-inactive because its period
            // is over.
            Assert.Matches("data-id=\"" + closed + "\">\\s*<div[^>]*class=\"name name-inactive\"", all.Html);

            // A date that does not parse is no filter; a range keeps the calls open in it, of any status.
            var range = browser.Post(all, new Dictionary<string, string> { { "ddlStatus", "Active" }, { "tbFromDate", "not a date" }, { "tbToDate", "02/01/2020" }, { "hfExpandedGrants", "[" + closed + "]" } }, "btnFilterGrants");
            // Beta's period starts before the to-date, so it stays; Alpha starts after it and
            // drops out.
            Assert.Contains("Grants Beta", range.Html);
            Assert.DoesNotContain("Grants Alpha", range.Html);
            // Active was posted, yet the status list comes back set to All once a date range is in
            // effect.
            Assert.Contains("<option selected=\"selected\" value=\"All\">", range.Html);
            // hfExpandedGrants holds a JSON array of grant ids, and the panel of each listed id is
            // rendered with the expanded class.
            Assert.Contains("class=\"grant expanded\" data-id=\"" + closed + "\"", range.Html);

            // The copy leaves the friendly address to the original, whose public page still opens.
            Db.Scalar("update Gm_Grants set FriendlyUrl = 'grants-alpha' where GrantId = @p0", open);
            // Blanking both dates removes the range that hid Alpha, and the exact name narrows the
            // list to it.
            var named = browser.Post(range, new Dictionary<string, string> { { "tbFromDate", "" }, { "tbToDate", "" }, { "tbGrantName", "Grants Alpha" } }, "btnFilterGrants");
            // The duplicate button is posted by its full field name with its caption as the value,
            // without a separate button argument.
            var duplicated = browser.Post(named, new Dictionary<string, string> { { GrantButton(named, open, "btnDuplicate"), "Duplicate" } });
            // The copy takes the original name with the duplicate marker appended.
            Assert.Contains("Grants Alpha ### Duplicate ###", duplicated.Html);
            var copy = (int)Db.Scalar("select GrantId from Gm_Grants where Name = 'Grants Alpha ### Duplicate ###'");
            // DBNull means the copy's FriendlyUrl was stored as null, which leaves the address
            // with Alpha.
            Assert.Equal(DBNull.Value, Db.Scalar("select FriendlyUrl from Gm_Grants where GrantId = @p0", copy));
            // A new Browser that has not signed in opens the friendly address anonymously.
            Assert.Contains("Grants Alpha", new Browser().Get("/grants-alpha").Html);
            // string_agg ordered by Position rebuilds the copy's choice texts through field,
            // object and application form; 'Red,Blue' shows both choices were copied in order.
            Assert.Equal("Red,Blue", Db.Scalar("select string_agg(c.Text, ',' order by c.Position) from Gm_Choices c join Gm_Fields f on f.FieldId = c.FieldId " +
                "join Gm_Objects o on o.ObjectId = f.ObjectId join Gm_Forms fm on fm.FormId = o.FormId where fm.GrantId = @p0 and fm.FormType = 'Application'", copy));

            var deleted = browser.Post(duplicated, new Dictionary<string, string> { { GrantButton(duplicated, copy, "btnDelete"), "Delete" } });
            Assert.DoesNotContain("### Duplicate ###", deleted.Html);
            // count(*) comes back as a 64-bit value, hence 0L.
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_Grants where GrantId = @p0", copy));
            // The original field still has its two choices, so deleting the copy left the source
            // form's choices in place.
            Assert.Equal(2L, Db.Scalar("select count(*) from Gm_Choices where FieldId = @p0", fieldId));
        }

        /// <summary>
        /// The three grants differ only in timing and in Live. The only one that is both live and
        /// inside its period should reach the applicant's list.
        /// </summary>
        [Fact]
        public void ApplicantListsOpenCallsAndFollowsOne()
        {
            var open = AddGrant("Grants Open Call", DateTime.Now.AddDays(-1), DateTime.Now.AddDays(20), "Yes", "Yes");
            AddGrant("Grants Unpublished Call", DateTime.Now.AddDays(-1), DateTime.Now.AddDays(20), "Yes", "No");
            AddGrant("Grants Past Call", DateTime.Now.AddDays(-20), DateTime.Now.AddDays(-1), "Yes", "Yes");
            Db.AddUser("grantsapplicant", "Applicant#5", applicant: true);
            var browser = new Browser();
            browser.SignIn("grantsapplicant", "Applicant#5");

            var list = browser.Get("/Grants/ListOpen.aspx");
            // The link id carries the repeater's generated prefix, which shows the rows are
            // rendered by rptGrants.
            Assert.Contains("<a id=\"ctl00_MainContent_rptGrants_ctl", list.Html);
            Assert.Contains("href=\"/Default.aspx?grantId=" + open + "\">Grants Open Call</a>", list.Html);
            // The end date is shown as month/day/year and is built here from the same offset used
            // when seeding.
            Assert.Contains(DateTime.Now.AddDays(20).ToString("MM/dd/yyyy"), list.Html);
            Assert.DoesNotContain("Grants Unpublished Call", list.Html);
            Assert.DoesNotContain("Grants Past Call", list.Html);
            Assert.Contains("Grants Open Call", browser.Get("/Default.aspx?grantId=" + open).Html);
            // An administrator is turned away from the applicant list and ends on the
            // access-denied page.
            Assert.Equal("/AccessDenied.aspx", Browser.Admin().Get("/Grants/ListOpen.aspx").Url);
        }

        [Fact]
        public void AdministratorCreatesEditsAndPreviewsGrant()
        {
            var browser = Browser.Admin();
            var form = browser.Get("/Grants/Edit.aspx");
            // The friendly address is typed with spaces and stored hyphenated as
            // grants-spring-pilot, which is the value the next query looks up.
            var saved = browser.Post(form, new Dictionary<string, string>
            {
                { "tbName", "Grants Spring Pilot" }, { "tbFriendlyUrl", "grants spring pilot" }, { "ddlGrantType", "2" }, { "ddlLive", "Yes" },
                { "tbApplicationStartDate", "03/01/2025" }, { "ddlApplicationStartHour", "09" }, { "ddlApplicationStartMinute", "30" }, { "ddlApplicationStartPeriod", "PM" },
                { "tbApplicationEndDate", "12/31/2030" }, { "ddlApplicationEndHour", "12" }, { "ddlApplicationEndMinute", "07" }, { "ddlApplicationEndPeriod", "AM" },
                { "tbTotalAwardAmount", "50000.50" }, { "tbIdcPercent", "8" }, { "tbAwardStart", "07/01/2025" }, { "tbSponsorName", "The Fund" },
                { "tbDescription", "<p>About <b>the pilot</b></p>" }, { "cbAwardToMentor", "on" }, { "hfDescriptionDisplaySetting", "expanded" }
            }, "btnSaveEdit");
            var grantId = (int)Db.Scalar("select GrantId from Gm_Grants where FriendlyUrl = 'grants-spring-pilot'");
            // 09:30 PM is stored as 21:30 and 12:07 AM as 00:07. AdminActive reads Yes without
            // being posted, the amount keeps two decimals, and the checkbox's 'on' reads True
            // through initcap. One application form is created with the grant, and the
            // description's section state is stored as expanded.
            Assert.Equal("Grants Spring Pilot|2025-03-01 21:30|2030-12-31 00:07|Yes|Yes|2|50000.50|8|<p>About <b>the pilot</b></p>|True|1|expanded",
                Db.Scalar("select g.Name || '|' || to_char(ApplicationStartDate, 'YYYY-MM-DD HH24:MI') || '|' || to_char(ApplicationEndDate, 'YYYY-MM-DD HH24:MI') || '|' || Live || '|' || AdminActive || '|' || GrantTypeId || '|' || " +
                    "TotalAwardAmount::numeric(10,2) || '|' || IdcPercent || '|' || Description || '|' || initcap(AwardToMentor::text) || '|' || " +
                    "(select count(*) from Gm_Forms f where f.GrantId = g.GrantId and FormType = 'Application') || '|' || " +
                    "(select Value from Gm_DisplaySettings d where d.GrantId = g.GrantId and d.\"Key\" = 'DESCRIPTION') from Gm_Grants g where g.GrantId = @p0", grantId));

            // The later saves of the new grant update it; Save & Preview offers the call's preview.
            var previewed = browser.Post(saved, new Dictionary<string, string> { { "tbName", "Grants Spring Pilot II" } }, "btnSavePreview");
            // The preview link is matched with &amp; because it appears HTML-encoded in the
            // markup.
            Assert.Contains("/Default.aspx?grantId=" + grantId + "&amp;preview=true", previewed.Html);
            // There is still one row with this address, so the second save updated the grant it
            // had created rather than inserting another.
            Assert.Equal(1L, Db.Scalar("select count(*) from Gm_Grants where FriendlyUrl = 'grants-spring-pilot'"));
            // Save & Exit with no field changes ends on the grant list.
            Assert.Equal("/Grants/List.aspx", browser.Post(previewed, null, "btnSaveExit").Url);

            var edit = browser.Get("/Grants/Edit.aspx?grantId=" + grantId);
            // Values are looked up by the full field name that the page gives each control id.
            var fields = edit.FormFields();
            Assert.Equal("Grants Spring Pilot II", fields[edit.Name("tbName")]);
            Assert.Equal("12/31/2030", fields[edit.Name("tbApplicationEndDate")]);
            // The stored end time is split back into its hour, minute and period drop-downs.
            Assert.Equal("07", fields[edit.Name("ddlApplicationEndMinute")]);
            Assert.Equal("12", fields[edit.Name("ddlApplicationEndHour")]);
            Assert.Equal("AM", fields[edit.Name("ddlApplicationEndPeriod")]);
            // Three saves keep each multi-line text as it was typed.
            Assert.Equal("<p>About <b>the pilot</b></p>", fields[edit.Name("tbDescription")]);
            // ConfirmationMessage was never posted. coalesce turns its null into an empty string,
            // because in PostgreSQL a null in a || chain makes the whole result null.
            Assert.Equal("<p>About <b>the pilot</b></p>|", Db.Scalar("select Description || '|' || coalesce(ConfirmationMessage, '') from Gm_Grants where GrantId = @p0", grantId));

            // A fresh edit page means a new grant. Reusing the stored friendly address is refused,
            // and nothing is inserted.
            var taken = browser.Post(browser.Get("/Grants/Edit.aspx"), new Dictionary<string, string> { { "tbName", "Grants Copycat" }, { "tbFriendlyUrl", "grants-spring-pilot" } }, "btnSaveEdit");
            Assert.Contains("Another grant already uses this friendly address.", taken.Html);
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_Grants where Name = 'Grants Copycat'"));

            // A grant saved through its page, with its display settings, can be deleted.
            var list = browser.Post(browser.Get("/Grants/List.aspx"), new Dictionary<string, string> { { "ddlStatus", "All" }, { "tbGrantName", "Grants Spring Pilot II" } }, "btnFilterGrants");
            // The filtered list holds this grant's panel, so GrantButton can find its delete
            // button.
            browser.Post(list, new Dictionary<string, string> { { GrantButton(list, grantId, "btnDelete"), "Delete" } });
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_Grants where GrantId = @p0", grantId));

            // The template preview dialog: a sample applicant, then the template rendered for them.
            var applicant = Db.AddUser("grantsada", "Ada#2026", applicant: true);
            // Grant name and sponsor go to the dialog URL-encoded in the query string.
            var dialog = browser.Ajax(HttpMethod.Get, "/mvc/EmailTemplates/New?grantName=Grants%20Spring%20Pilot&grantSponsorName=The%20Fund");
            Assert.Contains("<option value=\"" + applicant + "\">Tester, grantsada</option>", dialog.Html);
            Assert.Contains("name=\"SubjectMarkup\"", dialog.Html);
            // Posting markup with a chosen user fills {USER_FIRST_NAME} from that user and the
            // grant placeholders from the posted name and sponsor.
            var preview = browser.Ajax(HttpMethod.Post, "/mvc/EmailTemplates/New", new Dictionary<string, string>
            {
                { "UserId", applicant.ToString() }, { "GrantName", "Grants Spring Pilot" }, { "GrantSponsorName", "The Fund" },
                { "SubjectMarkup", "Award for {USER_FIRST_NAME}" }, { "BodyMarkup", "<p>{GRANT_NAME} from {GRANT_SPONSOR_NAME}</p>" }
            });
            Assert.Contains("\"Subject\":\"Award for grantsada\"", preview.Html);
            Assert.Contains("\"Body\":\"\\u003cp\\u003eGrants Spring Pilot from The Fund\\u003c/p\\u003e\"", preview.Html);

            // A section's state is stored as it is toggled, the first time too.
            var other = AddGrant("Grants Stored Sections", null, null, "Yes", "No");
            // AWARD_EMAIL is the key read back through the award section's hidden field on the
            // edit page.
            var store = browser.Ajax(HttpMethod.Post, "/mvc/DisplaySettings/Store", new Dictionary<string, string> { { "Key", "AWARD_EMAIL" }, { "Value", "expanded" }, { "GrantId", other.ToString() } });
            Assert.Equal(200, (int)store.Status);
            var reopened = browser.Get("/Grants/Edit.aspx?grantId=" + other);
            Assert.Equal("expanded", reopened.FormFields()[reopened.Name("hfAwardDisplaySetting")]);
            // A section with no stored setting opens collapsed.
            Assert.Equal("collapsed", reopened.FormFields()[reopened.Name("hfRegretsDisplaySetting")]);
        }

        [Fact]
        public void AdministratorManagesGrantTypes()
        {
            var browser = Browser.Admin();
            // Target builds the __EVENTTARGET pair a LinkButton posts; here it is the add link,
            // which leads to the edit page.
            var edit = browser.Post(browser.Get("/GrantTypes/List.aspx"), Target("ctl00$MainContent$lbAddGrantType"));
            Assert.Equal("/GrantTypes/Edit.aspx", edit.Url);
            // An empty name is refused with a message, and the page stays on the form.
            var empty = browser.Post(edit, new Dictionary<string, string> { { "tbName", "" } }, "btnSave");
            Assert.Contains("Name is required.", empty.Html);
            var list = browser.Post(empty, new Dictionary<string, string> { { "tbName", "GrantTypes Fellows" } }, "btnSave");
            Assert.Contains("GrantTypes Fellows", list.Html);
            // The cast unboxes the id that Db.Scalar returns as an object.
            var id = (int)Db.Scalar("select GrantTypeId from Gm_GrantTypes where Name = 'GrantTypes Fellows' and Active");

            // RowControl finds the generated name of this row's deactivate link; once the type is
            // deactivated, the list that comes back hides it.
            list = browser.Post(list, Target(RowControl(list, "GrantTypes Fellows", "lbDeactivateGrantType")));
            Assert.DoesNotContain("GrantTypes Fellows", list.Html);
            // The rename goes straight to the edit page by id and works for a type that is
            // inactive.
            browser.Post(browser.Get("/GrantTypes/Edit.aspx?grantTypeId=" + id), new Dictionary<string, string> { { "tbName", "GrantTypes Fellows & Seniors" } }, "btnSave");
            // The ampersand is HTML-encoded on the view page.
            Assert.Contains("GrantTypes Fellows &amp; Seniors", browser.Get("/GrantTypes/View.aspx?grantTypeId=" + id).Html);
            var inactive = browser.Post(browser.Get("/GrantTypes/List.aspx"), new Dictionary<string, string> { { "ddlStatus", "Inactive" } }, "btnFilterGrantTypes");
            Assert.Contains("View.aspx?grantTypeId=" + id + "\"", inactive.Html);

            // Activating from the inactive list takes the type off that list.
            var active = browser.Post(inactive, Target(RowControl(inactive, "GrantTypes Fellows", "lbActivateGrantType")));
            Assert.DoesNotContain("GrantTypes Fellows", active.Html);
            // Db.Scalar returns a boxed bool, so it is compared against true as an object.
            Assert.Equal(true, Db.Scalar("select Active from Gm_GrantTypes where GrantTypeId = @p0", id));

            // A status chosen before a row's button is clicked leaves the button on its own row's grant type.
            var shown = browser.Get("/GrantTypes/List.aspx");
            // The post mixes the row's event target with a changed status filter. The handler must
            // act on the type shown in the row that was clicked, not on a row of the list rebound
            // under the new filter.
            var chosen = Target(RowControl(shown, "GrantTypes Fellows", "lbDeactivateGrantType"));
            chosen["ddlStatus"] = "Inactive";
            browser.Post(shown, chosen);
            Assert.Equal(false, Db.Scalar("select Active from Gm_GrantTypes where GrantTypeId = @p0", id));
        }

        [Fact]
        public void AdministratorManagesOrganizationalUnits()
        {
            var browser = Browser.Admin();
            var list = browser.Get("/OrganizationalUnits/List.aspx");
            // The add-department link opens the edit page with type=Department in its query.
            var department = browser.Post(list, Target("ctl00$MainContent$lbAddDepartment"));
            Assert.Equal("/OrganizationalUnits/Edit.aspx?type=Department", department.Url);
            // The chief's e-mail has no @ sign, so validation refuses the save.
            department = browser.Post(department, Unit("OrgUnits Oncology", "ONC", "Nina", "Wolf", "nina.wolf"), "btnSave");
            Assert.Contains("Chief's e-mail is not a valid address.", department.Html);
            // Only the corrected e-mail is posted; the other fields come from the page the failed
            // save returned.
            list = browser.Post(department, new Dictionary<string, string> { { "tbChiefEmail", "nina.wolf@localhost" } }, "btnSave");
            // Departments are queried here with Type 0 and divisions below with Type 1.
            var departmentId = (int)Db.Scalar("select OrganizationalUnitId from Gm_OrganizationalUnits where Name = 'OrgUnits Oncology' and Type = 0 and Active");

            var division = browser.Post(list, Target("ctl00$MainContent$lbAddDivision"));
            var values = Unit("OrgUnits Radiation", "RAD", "Omar", "Haddad", "omar@localhost");
            // The division's parent is picked through ddlDepartment by the department id.
            values["ddlDepartment"] = departmentId.ToString();
            list = browser.Post(division, values, "btnSave");
            // The division is listed after its department and indented by 40 pixels.
            Assert.Matches("OrgUnits Oncology</td>[\\s\\S]*<td style=\"padding-left: 40px\">OrgUnits Radiation</td>", list.Html);
            Assert.Equal(departmentId, Db.Scalar("select ParentId from Gm_OrganizationalUnits where Name = 'OrgUnits Radiation' and Type = 1"));

            var center = browser.Post(list, Target("ctl00$MainContent$lbAddThematicCenter"));
            // The thematic center form has no department drop-down.
            Assert.DoesNotContain("ddlDepartment", center.Html);
            list = browser.Post(center, Unit("OrgUnits Lung Center", "LUNG", "Ida", "Berg", "ida@localhost"), "btnSave");
            Assert.Matches("OrgUnits Lung Center</td>\\s*<td>Thematic Center</td>", list.Html);

            // Renaming a department rewrites the copies its users keep.
            var userId = Db.AddUser("orgunitsuser", "Unit#2026", applicant: true);
            // The user is tied to the department with a stale copied name, which the rename must
            // overwrite.
            Db.Scalar("update Gm_Users set DepartmentId = @p0, DepartmentName = 'old' where UserId = @p1", departmentId, userId);
            browser.Post(browser.Get("/OrganizationalUnits/Edit.aspx?organizationalUnitId=" + departmentId), new Dictionary<string, string> { { "tbName", "OrgUnits Medical Oncology" } }, "btnSave");
            // All three copies are rewritten: the new name, the code, and the chief formatted as
            // last name, first name.
            Assert.Equal("OrgUnits Medical Oncology|ONC|Wolf, Nina", Db.Scalar("select DepartmentName || '|' || DepartmentCode || '|' || DepartmentChief from Gm_Users where UserId = @p0", userId));
            var view = browser.Get("/OrganizationalUnits/View.aspx?organizationalUnitId=" + departmentId);
            Assert.Contains("<h2>Department</h2>", view.Html);
            Assert.Contains("nina.wolf@localhost", view.Html);

            list = browser.Get("/OrganizationalUnits/List.aspx");
            list = browser.Post(list, Target(RowControl(list, "OrgUnits Lung Center", "lbDeactivate")));
            Assert.DoesNotContain("OrgUnits Lung Center", list.Html);
            // The Inactive status, with the chief's surname as a filter, finds the deactivated
            // center again.
            var inactive = browser.Post(list, new Dictionary<string, string> { { "ddlStatus", "Inactive" }, { "tbChiefName", "Berg" } }, "btnFilterOrganizationalUnits");
            Assert.Contains("OrgUnits Lung Center", inactive.Html);
            browser.Post(inactive, Target(RowControl(inactive, "OrgUnits Lung Center", "lbActivate")));
            Assert.Equal(true, Db.Scalar("select Active from Gm_OrganizationalUnits where Name = 'OrgUnits Lung Center'"));
        }

        [Fact]
        public void AdministratorManagesDepartments()
        {
            var browser = Browser.Admin();
            var edit = browser.Post(browser.Get("/Departments/List.aspx"), Target("ctl00$MainContent$lbAddDepartment"));
            // Unit is given an empty code so that the save is refused with the code message.
            var values = Unit("Departments Pediatrics", "", "Kim", "Lee", "kim.lee@localhost");
            values["tbFinanceAdminEmail"] = "fin.ped@localhost";
            var missing = browser.Post(edit, values, "btnSave");
            Assert.Contains("Code is required.", missing.Html);
            // Only the code is posted; the finance admin e-mail typed before is kept from the
            // page.
            var list = browser.Post(missing, new Dictionary<string, string> { { "tbCode", "PED" } }, "btnSave");
            Assert.Contains("Departments Pediatrics", list.Html);
            var id = (int)Db.Scalar("select DepartmentId from Gm_Departments where Code = 'PED' and Active");

            browser.Post(browser.Get("/Departments/Edit.aspx?departmentId=" + id), new Dictionary<string, string> { { "tbName", "Departments Child Health" } }, "btnSave");
            var view = browser.Get("/Departments/View.aspx?departmentId=" + id);
            Assert.Contains("Departments Child Health", view.Html);
            Assert.Contains("fin.ped@localhost", view.Html);

            var all = browser.Get("/Departments/List.aspx");
            // Filtering on the chief's surname keeps this department and leaves out Department of
            // Surgery.
            list = browser.Post(all, new Dictionary<string, string> { { "tbChiefName", "Lee" } }, "btnFilterDepartments");
            Assert.Contains("Departments Child Health", list.Html);
            Assert.DoesNotContain("Department of Surgery", list.Html);
            // A name typed in the filter before a row's button is clicked changes that row's department.
            var typed = Target(RowControl(all, "Departments Child Health", "lbDeactivateDepartment"));
            // The row link comes from the unfiltered page, and the filter text rides along in the
            // same post; the department deactivated must still be the row that was clicked.
            typed["tbChiefName"] = "Lee";
            list = browser.Post(all, typed);
            Assert.Equal(false, Db.Scalar("select Active from Gm_Departments where DepartmentId = @p0", id));
            Assert.DoesNotContain("Departments Child Health", list.Html);
            // The reactivate link is taken from the Inactive list, where the department now
            // appears.
            var inactive = browser.Post(list, new Dictionary<string, string> { { "ddlStatus", "Inactive" } }, "btnFilterDepartments");
            browser.Post(inactive, Target(RowControl(inactive, "Departments Child Health", "lbActivateDepartment")));
            Assert.Equal(true, Db.Scalar("select Active from Gm_Departments where DepartmentId = @p0", id));
        }

        [Fact]
        public void AdministratorManagesThematicCenters()
        {
            var browser = Browser.Admin();
            var list = browser.Get("/ThematicCenters/List.aspx");
            // Cancer Center is expected in the list before anything is added here.
            Assert.Contains("Cancer Center", list.Html);
            var edit = browser.Post(list, Target("ctl00$MainContent$lbAddThematicCenter"));
            var empty = browser.Post(edit, new Dictionary<string, string> { { "tbName", "" } }, "btnSave");
            Assert.Contains("Name is required.", empty.Html);
            list = browser.Post(empty, new Dictionary<string, string> { { "tbName", "Centers Lung" } }, "btnSave");
            // A center created through the page is stored both Active and Editable.
            var id = (int)Db.Scalar("select ThematicCenterId from Gm_ThematicCenters where Name = 'Centers Lung' and Active and Editable");

            browser.Post(browser.Get("/ThematicCenters/Edit.aspx?thematicCenterId=" + id), new Dictionary<string, string> { { "tbName", "Centers Lung & Chest" } }, "btnSave");
            Assert.Contains("Centers Lung &amp; Chest", browser.Get("/ThematicCenters/View.aspx?thematicCenterId=" + id).Html);
            list = browser.Get("/ThematicCenters/List.aspx");
            // RowControl takes the first row containing the text; after the rename, the row reads
            // Centers Lung & Chest, which still contains Centers Lung.
            list = browser.Post(list, Target(RowControl(list, "Centers Lung", "lbDeactivateThematicCenter")));
            Assert.DoesNotContain("Centers Lung", list.Html);
            var inactive = browser.Post(list, new Dictionary<string, string> { { "ddlStatus", "Inactive" } }, "btnFilterThematicCenters");
            browser.Post(inactive, Target(RowControl(inactive, "Centers Lung", "lbActivateThematicCenter")));
            Assert.Equal(true, Db.Scalar("select Active from Gm_ThematicCenters where ThematicCenterId = @p0", id));
        }

        /// <summary>
        /// Open is checked on bare models. It is true inside the period and false before or after
        /// it. A missing start or a missing end leaves that side unbounded, and a grant with
        /// neither date is not open.
        /// </summary>
        [Fact]
        public void GrantIsOpenWithinItsApplicationPeriod()
        {
            var now = DateTime.Now;
            Assert.True(new Grant { ApplicationStartDate = now.AddHours(-1), ApplicationEndDate = now.AddHours(1) }.Open);
            Assert.False(new Grant { ApplicationStartDate = now.AddHours(1), ApplicationEndDate = now.AddHours(2) }.Open);
            Assert.False(new Grant { ApplicationStartDate = now.AddHours(-2), ApplicationEndDate = now.AddHours(-1) }.Open);
            Assert.True(new Grant { ApplicationStartDate = now.AddHours(-1) }.Open);
            Assert.True(new Grant { ApplicationEndDate = now.AddHours(1) }.Open);
            Assert.False(new Grant().Open);
        }

        [Fact]
        public void DuplicateGrantGetsItsOwnFormsWithoutIdsAnswersOrRounds()
        {
            // Locking on the mapper's type keeps two threads from initializing the static mapper
            // at the same moment.
            lock (typeof(AutoMapper.Mapper))
            {
                try { AutoMapper.Mapper.Initialize(Global.ConfigureMaps); }
                catch (InvalidOperationException) { } // already initialized with the site's maps
            }
            // Every entity gets an id, and the graph includes a round and a submitted value with
            // back-references both ways. That lets the clone be checked for reset ids, dropped
            // rounds and values, and references rewired to the copies.
            var grant = new Grant { Id = 7, Name = "Original", Rounds = new HashSet<Round> { new Round() } };
            var form = new Form { Id = 3, Grant = grant, FormType = "Application" };
            var field = new DropDownField { Id = 9, Name = "Color", Values = new HashSet<SubmissionValue> { new SubmissionValue() } };
            field.Choices.Add(new Choice { Id = 11, Text = "Red", Field = field });
            var dropDown = new DropDownObject { Id = 5, Form = form, Field = field };
            // The field points back to its object, a cycle that the clone must rebuild inside the
            // copy.
            field.FormObject = dropDown;
            form.Objects.Add(dropDown);
            grant.Forms.Add(form);

            var clone = grant.Clone();

            Assert.Equal(0, clone.Id);
            Assert.Equal("Original", clone.Name);
            // Rounds may come back null or empty; either one passes.
            Assert.True(clone.Rounds == null || clone.Rounds.Count == 0);
            var cloneForm = Assert.Single(clone.Forms);
            Assert.NotSame(form, cloneForm);
            Assert.Equal(0, cloneForm.Id);
            Assert.Same(clone, cloneForm.Grant);
            // ApplicationForm on the clone resolves to the copied form of type Application.
            Assert.Same(cloneForm, clone.ApplicationForm);
            var cloneObject = (DropDownObject)Assert.Single(cloneForm.Objects);
            Assert.Equal(0, cloneObject.Id);
            Assert.Same(cloneForm, cloneObject.Form);
            Assert.NotSame(field, cloneObject.Field);
            Assert.Equal(0, cloneObject.Field.Id);
            // The copied field's back-reference points at the copied object, not at the original.
            Assert.Same(cloneObject, cloneObject.Field.FormObject);
            Assert.True(cloneObject.Field.Values == null || cloneObject.Field.Values.Count == 0);
            var cloneChoice = Assert.Single(cloneObject.Field.Choices);
            Assert.Equal("Red", cloneChoice.Text);
            Assert.Equal(0, cloneChoice.Id);
            Assert.Same(cloneObject.Field, cloneChoice.Field);
            // The original choice still points at the original field, so cloning left the source
            // graph unchanged.
            Assert.Same(field, field.Choices.Single().Field);
        }

        /// <summary>
        /// Inserts a grant with the given period and flags, then one Application form for it, and
        /// returns the grant id. Null dates are stored as they are, for an unbounded side.
        /// </summary>
        private static int AddGrant(string name, DateTime? start, DateTime? end, string adminActive, string live)
        {
            var grantId = (int)Db.Scalar("insert into Gm_Grants (Name, ApplicationStartDate, ApplicationEndDate, AdminActive, Live) values (@p0, @p1, @p2, @p3, @p4) returning GrantId",
                name, start, end, adminActive, live);
            Db.Scalar("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application')", grantId);
            return grantId;
        }

        private static Dictionary<string, string> Unit(string name, string code, string chiefFirst, string chiefLast, string chiefEmail)
        {
            // Shared field set for the unit edit pages; callers add page-specific fields such as
            // ddlDepartment or tbFinanceAdminEmail.
            return new Dictionary<string, string> { { "tbName", name }, { "tbCode", code }, { "tbChiefFirst", chiefFirst }, { "tbChiefLast", chiefLast }, { "tbChiefEmail", chiefEmail } };
        }

        /// <summary>What a LinkButton's __doPostBack posts.</summary>
        private static Dictionary<string, string> Target(string name)
        {
            // The name must be the control's full name with $ separators, as RowControl returns
            // it.
            return new Dictionary<string, string> { { "__EVENTTARGET", name }, { "__EVENTARGUMENT", "" } };
        }

        /// <summary>The full name of the control with the given ID in the first table row that shows the text.</summary>
        private static string RowControl(Page page, string rowText, string id)
        {
            // Singleline lets .*? cross line breaks, and the lazy match stops at the first </tr>,
            // so each match is one row. First throws if no row contains the text.
            var row = Regex.Matches(page.Html, "<tr>.*?</tr>", RegexOptions.Singleline).Cast<Match>().First(m => m.Value.Contains(rowText));
            // The name is ctl00, then the naming containers joined by $, then the id. If the row
            // has no such control, Groups[1].Value is an empty string.
            return Regex.Match(row.Value, @"(ctl00\$[\w$]*\$" + id + ")").Groups[1].Value;
        }

        /// <summary>The full name of a button in the grant's panel on Grants/List.</summary>
        private static string GrantButton(Page page, int grantId, string id)
        {
            // The quote after the id keeps grant 1 from matching data-id="12". From there, the
            // lazy match runs to the first name attribute ending in $ plus the id, which belongs
            // to that panel when the panel's buttons follow its data-id.
            return Regex.Match(page.Html, "data-id=\"" + grantId + "\".*?name=\"([^\"]*\\$" + id + ")\"", RegexOptions.Singleline).Groups[1].Value;
        }
    }
}
