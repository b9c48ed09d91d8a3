/*
 * Tests for the form builder page and its two rendering endpoints, driving them the way the
 * builder's script does. Each test builds object JSON with NewObject and Field, which draw
 * temporary negative ids from one shared counter passed by ref. Save posts the objects and the
 * deleted lists through the hidden fields, and Objects reads the stored state back from the page.
 * Db.Scalar then checks or seeds the database rows directly. Tests call Renumber after every
 * reorder or addition so that each position value matches the array order being posted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Tests
{
    /// <summary>
    /// The form builder (Forms/Build.aspx) and its two endpoints, driven as its script does: the
    /// objects go back and forth as JSON in the page's hidden fields, new items with negative ids.
    /// </summary>
    [Collection("Site")]
    public class FormsTests
    {
        /// <summary>
        /// Order matters: tests compare the saved objectType sequence to this array, and index 1
        /// (DateObject) and 8 (PredefinedTextObject) are picked out by position.
        /// </summary>
        private static readonly string[] Types =
        {
            "SingleLineTextObject", "DateObject", "EmailAddressObject", "ParagraphTextObject", "DropDownObject", "FileUploadObject",
            "CheckboxesObject", "TableObject", "PredefinedTextObject", "LineBreakObject", "PageBreakObject", "SeparatorObject", "PdfAnchorObject"
        };

        [Fact]
        public void AdministratorBuildsEditsReordersAndDeletesTheFormObjects()
        {
            var formId = AddForm("Forms Every Type");
            Db.AddUser("forms-applicant", "Forms#2026", applicant: true);
            var applicant = new Browser();
            applicant.SignIn("forms-applicant", "Forms#2026");
            // An applicant account is turned away to the access-denied page before the
            // administrator path is exercised.
            Assert.Equal("/AccessDenied.aspx", applicant.Get("/Forms/Build.aspx?formId=" + formId).Url);

            var browser = new Browser();
            browser.SignIn("admin", "Admin#2026");
            var page = browser.Get("/Forms/Build.aspx?formId=" + formId);
            Assert.Contains("Forms Every Type", page.Html);
            Assert.Empty(Objects(page));

            // Counter ends at 27 after the thirteen types: two ids each for the four simple
            // fields, four for the drop-down, two for the file upload, three for the checkboxes,
            // five for the table, one each for the last five.
            int counter = 0;
            var objects = new JArray(Types.Select(t => NewObject(t, ref counter)));
            // Braces, a tag and an ampersand in a label exercise Escape on the way in and HTML
            // encoding of the hidden field on the way back.
            objects[0]["properties"]["labelText"] = "Budget {USD} <b>& more</b>";
            page = Save(browser, page, objects, new JArray(), new JArray(), counter, "btnSaveEdit");

            objects = Objects(page);
            Assert.Equal(Types, objects.Select(o => (string)o["objectType"]));
            // Every temporary negative id comes back replaced by a positive stored id.
            Assert.All(objects, o => Assert.True((int)o["id"] > 0));
            Assert.Equal("Budget {USD} <b>& more</b>", (string)objects[0]["properties"]["labelText"]);
            // The posted counter (27 here) is echoed back in the hidden field unchanged.
            Assert.Equal(counter.ToString(), Hidden(page, "hfLastFormScopeUniqueId"));
            // One Gm_Objects row per type.
            Assert.Equal(13L, Db.Scalar("select count(*) from Gm_Objects where FormId = @p0", formId));

            // Edit a label, move the date above the text box, delete the PDF anchor, a checkbox and
            // a drop-down choice, add a drop-down choice and a table row.
            objects[0]["properties"]["labelText"] = "Project title";
            // Objects[1] is the DateObject because Types puts it second; removing it and inserting
            // at 0 moves it above the text box.
            objects[0]["properties"]["required"] = true;
            var date = objects[1];
            date.Remove();
            objects.Insert(0, date);
            // The removed anchor and checkbox keep their ids, which the deleted lists below send
            // to the server.
            var anchor = objects.Single(o => (string)o["objectType"] == "PdfAnchorObject");
            anchor.Remove();
            var checkboxes = objects.Single(o => (string)o["objectType"] == "CheckboxesObject");
            var box = checkboxes["fields"][0];
            box.Remove();
            var choices = (JArray)objects.Single(o => (string)o["objectType"] == "DropDownObject")["field"]["choices"];
            // The first choice is deactivated rather than removed, so it stays in the list but
            // drops out of the active-choice check below.
            choices[0]["active"] = false;
            // The new choice takes id -28; its position 9 is overwritten to 2 by Renumber.
            choices.Add(new JObject { ["id"] = -(++counter), ["text"] = "Choice C", ["position"] = 9, ["active"] = true });
            var table = objects.Single(o => (string)o["objectType"] == "TableObject");
            // Two rows of two columns need four cells, so two more text box fields (ids -29 and
            // -30) are appended to the existing two.
            table["properties"]["rows"] = 2;
            ((JArray)table["fields"]).Add(Field("TextBoxField", new JObject { ["width"] = 300, ["placeHolder"] = "" }, ref counter));
            ((JArray)table["fields"]).Add(Field("TextBoxField", new JObject { ["width"] = 300, ["placeHolder"] = "" }, ref counter));
            Renumber(objects);
            // Deleted objects and fields travel in their own arrays carrying only id and type; the
            // anchor and checkbox no longer appear in the objects array.
            var exit = Save(browser, page, objects,
                new JArray(new JObject { ["id"] = anchor["id"], ["objectType"] = "PdfAnchorObject" }),
                new JArray(new JObject { ["id"] = box["id"], ["fieldType"] = "CheckboxField" }), counter, "btnSaveExit");
            // The save-and-exit button ends on the grants list.
            Assert.Equal("/Grants/List.aspx", exit.Url);

            objects = Objects(browser.Get("/Forms/Build.aspx?formId=" + formId));
            Assert.Equal(new[] { "DateObject", "SingleLineTextObject" }, objects.Take(2).Select(o => (string)o["objectType"]));
            Assert.Equal("DateField", (string)objects[0]["field"]["fieldType"]);
            Assert.Equal("Project title", (string)objects[1]["properties"]["labelText"]);
            Assert.True((bool)objects[1]["properties"]["required"]);
            Assert.DoesNotContain(objects, o => (string)o["objectType"] == "PdfAnchorObject");
            Assert.Single(objects.Single(o => (string)o["objectType"] == "CheckboxesObject")["fields"]);
            Assert.Equal(new[] { "Choice B", "Choice C" }, objects.Single(o => (string)o["objectType"] == "DropDownObject")["field"]["choices"]
                .Where(c => (bool)c["active"]).Select(c => (string)c["text"]));
            Assert.Equal(4, objects.Single(o => (string)o["objectType"] == "TableObject")["fields"].Count());
            // Thirteen objects minus the deleted anchor.
            Assert.Equal(12L, Db.Scalar("select count(*) from Gm_Objects where FormId = @p0", formId));

            // The page is fetched fresh so the post carries the current stored state; the preview
            // link appears with its ampersand HTML-encoded.
            var preview = Save(browser, browser.Get("/Forms/Build.aspx?formId=" + formId), objects, new JArray(), new JArray(), counter, "btnSavePreview");
            Assert.Contains("/Applications/Edit.aspx?formId=" + formId + "&amp;preview=true", preview.Html);
        }

        [Fact]
        public void RenderObjectShowsOneObjectAsTheBuilderPostsIt()
        {
            int counter = 0;
            var dropDown = NewObject("DropDownObject", ref counter);
            dropDown["properties"]["labelText"] = "Size <small>";
            dropDown["properties"]["required"] = true;

            // No sign-in is done for this endpoint; the object is posted alone in the formObject
            // field.
            var html = new Browser().Ajax(HttpMethod.Post, "/Forms/RenderObject.aspx", new Dictionary<string, string> { { "formObject", Escape(dropDown.ToString()) } }).Html;

            Assert.Contains("class=\"object-box dropdown-box\"", html);
            // The label is HTML-encoded and the required flag adds the asterisk span after it.
            Assert.Contains("Size &lt;small&gt;<span class=\"required-indicator\">*</span>", html);
            // Unsaved choices keep their negative ids as option values.
            Assert.Matches("<option value=\"-\\d+\">Choice A</option><option value=\"-\\d+\">Choice B</option>", html);
            // Only a fragment comes back, not a full page.
            Assert.DoesNotContain("<form", html);

            var paragraph = NewObject("ParagraphTextObject", ref counter);
            // Posted without Escape, so plain JSON is accepted as well.
            html = new Browser().Ajax(HttpMethod.Post, "/Forms/RenderObject.aspx", new Dictionary<string, string> { { "formObject", paragraph.ToString() } }).Html;
            // Width 500 and height 150 come from the TextAreaField properties set in NewObject.
            Assert.Matches("<textarea id=\"Field-\\d+\" disabled=\"true\" style=\"width: 500px; height: 150px;\"></textarea>", html);

            var table = NewObject("TableObject", ref counter);
            table["properties"]["columns"][1]["title"] = "Cost <b>USD</b>";
            html = new Browser().Ajax(HttpMethod.Post, "/Forms/RenderObject.aspx", new Dictionary<string, string> { { "formObject", Escape(table.ToString()) } }).Html;
            // Column titles are HTML-encoded in the table header.
            Assert.Contains("<th>Column 1</th><th>Cost &lt;b&gt;USD&lt;/b&gt;</th>", html);
        }

        [Fact]
        public void RenderSettingsShowsTheObjectsSettingsPanel()
        {
            int counter = 0;
            var checkboxes = NewObject("CheckboxesObject", ref counter);
            // Three is chosen so the selected option differs from the default of 1.
            checkboxes["properties"]["layoutColumns"] = 3;

            var html = new Browser().Ajax(HttpMethod.Post, "/Forms/RenderSettings.aspx", new Dictionary<string, string> { { "formObject", Escape(checkboxes.ToString()) } }).Html;

            Assert.Contains("id=\"field-label-text\" type=\"text\" value=\"Untitled\"", html);
            Assert.Contains("<option value=\"3\" selected=\"true\">Three Column</option>", html);
            // The second checkbox field's negative id is rendered as its data-field-id.
            Assert.Contains("<div data-field-id=\"" + checkboxes["fields"][1]["id"] + "\"><input id=\"\" type=\"text\" value=\"Choice B\"", html);
            Assert.Contains("id=\"field-is-required\"", html);
            // NewObject gives checkboxes no forRankSheet property, and the panel shows no
            // rank-sheet control.
            Assert.DoesNotContain("field-is-for-rank-sheet", html);
        }

        [Fact]
        public void DeletedObjectsAndFieldsLoseTheirAnswers()
        {
            var formId = AddForm("Forms Answers");
            var browser = new Browser();
            browser.SignIn("admin", "Admin#2026");
            var page = browser.Get("/Forms/Build.aspx?formId=" + formId);
            int counter = 0;
            // Stored ids are needed for the answers, so the three objects are saved first and read
            // back.
            page = Save(browser, page, new JArray(NewObject("DropDownObject", ref counter), NewObject("TableObject", ref counter), NewObject("SingleLineTextObject", ref counter)), new JArray(), new JArray(), counter, "btnSaveEdit");
            var objects = Objects(page);
            var dropDown = objects[0];
            var table = objects[1];
            var text = objects[2];

            // A submission is inserted directly rather than through the application pages.
            var submissionId = (int)Db.Scalar("insert into Gm_Submissions (FormId) values (@p0) returning SubmissionId", formId);
            // A choice of 0 means no choice and stores a null ChoiceId; each call returns the new
            // value id.
            Func<JToken, JToken, int, string, object> answer = (o, f, choice, value) => Db.Scalar(
                "insert into Gm_SubmissionValues (SubmissionId, FormId, ObjectId, FieldId, ChoiceId, StringValue) values (@p0, @p1, @p2, @p3, @p4, @p5) returning SubmissionValueId",
                submissionId, formId, (int)o["id"], (int)f["id"], choice == 0 ? null : (object)choice, value);
            answer(dropDown, dropDown["field"], (int)dropDown["field"]["choices"][0]["id"], "Choice A");
            answer(table, table["fields"][0], 0, "left cell");
            answer(table, table["fields"][1], 0, "right cell");
            answer(text, text["field"], 0, "kept");

            // Delete the drop-down, and the table's second column with its one cell.
            var cell = table["fields"][1];
            // The second cell and its column are removed together so the remaining cell still
            // matches one column per row.
            cell.Remove();
            ((JArray)table["properties"]["columns"]).RemoveAt(1);
            dropDown.Remove();
            // The page from the first save is posted again, carrying the stored ids.
            Renumber(objects);
            Save(browser, page, objects, new JArray(new JObject { ["id"] = dropDown["id"], ["objectType"] = "DropDownObject" }),
                new JArray(new JObject { ["id"] = cell["id"], ["fieldType"] = "TextBoxField" }), counter, "btnSaveEdit");

            // The text box answer survives untouched.
            Assert.Equal("kept", Db.Scalar("select string_agg(StringValue, ',' order by StringValue desc) from Gm_SubmissionValues where SubmissionId = @p0 and FieldId = @p1", submissionId, (int)text["field"]["id"]));
            // Only the left cell's answer remains under the table object.
            Assert.Equal("left cell", Db.Scalar("select string_agg(StringValue, ',') from Gm_SubmissionValues where SubmissionId = @p0 and ObjectId = @p1", submissionId, (int)table["id"]));
            // Answers of the deleted drop-down are gone with it.
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_SubmissionValues where SubmissionId = @p0 and ObjectId = @p1", submissionId, (int)dropDown["id"]));
            // The deleted cell's field row is removed, not just detached.
            Assert.Equal(0L, Db.Scalar("select count(*) from Gm_Fields where FieldId = @p0", (int)cell["id"]));
        }

        [Fact]
        public void ChoicesAndCheckboxesKeepTheirOrder()
        {
            var formId = AddForm("Forms Order");
            var browser = new Browser();
            browser.SignIn("admin", "Admin#2026");
            var page = browser.Get("/Forms/Build.aspx?formId=" + formId);
            int counter = 0;
            var dropDown = NewObject("DropDownObject", ref counter);
            var checkboxes = NewObject("CheckboxesObject", ref counter);
            foreach (var o in new[] { dropDown, checkboxes }) o["properties"]["labelText"] = "Order";
            ((JArray)dropDown["field"]["choices"]).Add(new JObject { ["id"] = -(++counter), ["text"] = "Choice C", ["position"] = 2, ["active"] = true });
            ((JArray)checkboxes["fields"]).Add(Field("CheckboxField", new JObject { ["labelText"] = "Choice C" }, ref counter));
            page = Save(browser, page, new JArray(dropDown, checkboxes), new JArray(), new JArray(), counter, "btnSaveEdit");

            // Reverse both lists, as the builder's move buttons do, and open the form afresh.
            var objects = Objects(page);
            // Choices of the drop-down and fields of the checkboxes are reversed alike.
            foreach (var list in new[] { (JArray)objects[0]["field"]["choices"], (JArray)objects[1]["fields"] })
            {
                // The list is copied before Clear so the tokens survive being detached and can be
                // added back in reverse.
                var reversed = list.Reverse().ToList();
                list.Clear();
                foreach (var item in reversed) list.Add(item);
            }
            // Positions become 0, 1, 2 in the reversed order, which is what the reload checks.
            Renumber(objects);
            Save(browser, page, objects, new JArray(), new JArray(), counter, "btnSaveEdit");

            // Reading from a fresh GET shows the order that was stored, not what the save response
            // echoed.
            objects = Objects(browser.Get("/Forms/Build.aspx?formId=" + formId));
            Assert.Equal(new[] { "Choice C", "Choice B", "Choice A" }, objects[0]["field"]["choices"].Select(c => (string)c["text"]));
            Assert.Equal(new[] { "Choice C", "Choice B", "Choice A" }, objects[1]["fields"].Select(f => (string)f["properties"]["labelText"]));
        }

        [Fact]
        public void EveryObjectTypeRoundTripsThroughItsJson()
        {
            int counter = 0;
            var objects = new JArray(Types.Select(t => NewObject(t, ref counter)));
            objects[0]["properties"]["labelText"] = "Amount {in USD}";
            // Index 8 is the PredefinedTextObject, whose body text holds braces and a tag.
            objects[8]["properties"]["bodyText"] = "<p>Budget {see below}</p>";

            // The helper is given escaped JSON, as the builder's script posts it.
            var parsed = FormObjectHelper.DeserializeFromJsonArray(Escape(objects.ToString()));

            // Each object deserializes to a class named exactly after its objectType.
            Assert.Equal(Types, parsed.Select(o => o.GetType().Name));
            // Strip removes what serialization adds before the deep comparison; the type name
            // labels any failure.
            for (int i = 0; i < Types.Length; i++)
                Assert.True(JToken.DeepEquals(objects[i], Strip(JObject.Parse(FormObjectHelper.SerializeToJson(parsed[i])))), Types[i]);
        }

        // What the builder's script makes for a new object of each type.
        private static JObject NewObject(string type, ref int counter)
        {
            // Ids count down from -1; a DropDownObject with id -5 gets the name "dropdown5".
            var id = -(++counter);
            var o = new JObject { ["id"] = id, ["objectType"] = type, ["name"] = type.Replace("Object", "").ToLower() + (-id), ["position"] = 0 };
            var p = new JObject
            {
                ["labelText"] = "Untitled", ["labelFormatting"] = new JObject { ["bold"] = false, ["italics"] = false, ["underline"] = false },
                ["infoText"] = "", ["required"] = false, ["administratorOnly"] = false, ["forPartners"] = false, ["hideLabelOnPdf"] = false
            };
            // LineBreak, PageBreak and Separator fall to the default: empty properties and no
            // field.
            switch (type)
            {
                case "SingleLineTextObject":
                case "EmailAddressObject":
                    // Single-field types get forRankSheet and one field; checkboxes and tables get
                    // a fields array instead.
                    p["forRankSheet"] = false; o["field"] = Field("TextBoxField", new JObject { ["width"] = 300, ["placeHolder"] = "" }, ref counter); break;
                case "DateObject":
                    p["forRankSheet"] = false; o["field"] = Field("DateField", new JObject { ["width"] = 150, ["placeHolder"] = "MM/DD/YYYY" }, ref counter); break;
                case "ParagraphTextObject":
                    p["forRankSheet"] = false; o["field"] = Field("TextAreaField", new JObject { ["width"] = 500, ["height"] = 150 }, ref counter); break;
                case "DropDownObject":
                    p["forRankSheet"] = false; o["field"] = Field("DropDownField", new JObject { ["width"] = 300 }, ref counter);
                    // Each choice draws its own id from the counter after the field's.
                    o["field"]["choices"] = new JArray(
                        new JObject { ["id"] = -(++counter), ["text"] = "Choice A", ["position"] = 0, ["active"] = true },
                        new JObject { ["id"] = -(++counter), ["text"] = "Choice B", ["position"] = 1, ["active"] = true });
                    break;
                case "FileUploadObject":
                    p["fileFormats"] = "pdf"; p["canSendSeparately"] = false; o["field"] = Field("FileUploadField", new JObject { ["width"] = 400 }, ref counter); break;
                case "CheckboxesObject":
                    p["layoutColumns"] = 1;
                    o["fields"] = new JArray(Field("CheckboxField", new JObject { ["labelText"] = "Choice A" }, ref counter), Field("CheckboxField", new JObject { ["labelText"] = "Choice B" }, ref counter));
                    break;
                case "TableObject":
                    // Columns take ids before the cell fields, so a table uses five ids in all.
                    p["columns"] = new JArray(new JObject { ["id"] = -(++counter), ["title"] = "Column 1" }, new JObject { ["id"] = -(++counter), ["title"] = "Column 2" });
                    p["rows"] = 1;
                    o["fields"] = new JArray(Field("TextBoxField", new JObject { ["width"] = 300, ["placeHolder"] = "" }, ref counter), Field("TextBoxField", new JObject { ["width"] = 300, ["placeHolder"] = "" }, ref counter));
                    break;
                case "PredefinedTextObject":
                    // Predefined text and the PDF anchor replace the shared label properties
                    // entirely.
                    p = new JObject { ["bodyText"] = "<p>Text</p>", ["infoText"] = "", ["hideOnPdf"] = false }; break;
                case "PdfAnchorObject":
                    p = new JObject { ["labelText"] = "Section" }; break;
                default:
                    p = new JObject(); break;
            }
            o["properties"] = p;
            return o;
        }

        private static JObject Field(string type, JObject properties, ref int counter)
        {
            // Key and name reuse the id's digits, e.g. id -2 gives "field2"; position stays 0
            // until Renumber.
            var id = -(++counter);
            return new JObject { ["id"] = id, ["fieldType"] = type, ["key"] = "field" + (-id), ["name"] = "field" + (-id), ["position"] = 0, ["properties"] = properties };
        }

        private static void Renumber(JArray objects)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i]["position"] = i;
                // Multi-field objects number their fields, drop-downs their choices; other objects
                // only their own position.
                var list = objects[i]["fields"] ?? objects[i]["field"]?["choices"];
                // Count() is the LINQ count over the token's children.
                if (list != null) for (int j = 0; j < list.Count(); j++) list[j]["position"] = j;
            }
        }

        /// <summary>Drops what the server adds to an object (display name, audit dates) and nulls.</summary>
        private static JToken Strip(JContainer token)
        {
            // ToList takes a snapshot first because properties cannot be removed while Descendants
            // is being enumerated; nested fields are covered too.
            foreach (var p in token.Descendants().OfType<JProperty>().Where(p => p.Name == "objectTypeDisplay" || p.Name == "createdAt" || p.Name == "updatedAt" || p.Value.Type == JTokenType.Null).ToList())
                p.Remove();
            return token;
        }

        /// <summary>JSON as the builder's script posts it: braces, &lt;, &gt; and &amp; inside strings escaped.</summary>
        private static string Escape(string json)
        {
            return Regex.Replace(json, "\"(?:[^\"\\\\]|\\\\.)*\"", s => Regex.Replace(s.Value, "[{}<>&]", c => "\\u00" + ((int)c.Value[0]).ToString("x2")));
        }

        private static Page Save(Browser browser, Page page, JArray objects, JArray deletedObjects, JArray deletedFields, int counter, string button)
        {
            // All four hidden fields are posted on every save, with the button's name choosing
            // which save path runs.
            return browser.Post(page, new Dictionary<string, string>
            {
                { "hfFormObjectsJson", Escape(objects.ToString()) },
                { "hfDeletedFormObjectsJson", Escape(deletedObjects.ToString()) },
                { "hfDeletedFormFieldsJson", Escape(deletedFields.ToString()) },
                { "hfLastFormScopeUniqueId", counter.ToString() }
            }, button);
        }

        private static string Hidden(Page page, string id)
        {
            // Any prefix is allowed before the id, and the value attribute must follow it inside
            // the same tag.
            var m = Regex.Match(page.Html, "id=\"[^\"]*" + id + "\"[^>]*value=\"([^\"]*)\"");
            // On failure the message shows the URL and at most the first 2000 characters of the
            // page.
            Assert.True(m.Success, "No " + id + " on " + page.Url + ": " + page.Html.Substring(0, Math.Min(page.Html.Length, 2000)));
            // The attribute value is HTML-encoded, so it is decoded before being parsed as JSON.
            return WebUtility.HtmlDecode(m.Groups[1].Value);
        }

        private static JArray Objects(Page page)
        {
            return JArray.Parse(Hidden(page, "hfFormObjectsJson"));
        }

        private static int AddForm(string grantName)
        {
            // The friendly URL is the lowercased name with spaces turned to hyphens, e.g.
            // "forms-order"; the application window runs from now to thirty days ahead.
            var grantId = (int)Db.Scalar("insert into Gm_Grants (Name, FriendlyUrl, GrantTypeId, ApplicationStartDate, ApplicationEndDate, ShowDates) " +
                "values (@p0, lower(replace(@p0, ' ', '-')), 1, now(), now() + interval '30 days', true) returning GrantId", grantName);
            // Each grant gets one Application form, whose id the tests build against.
            return (int)Db.Scalar("insert into Gm_Forms (GrantId, FormType) values (@p0, 'Application') returning FormId", grantId);
        }
    }
}
