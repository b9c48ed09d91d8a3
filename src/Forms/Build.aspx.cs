/*
 * Loads one grant form into hidden fields as a JSON list of its objects, and on postback writes
 * the edited list back through NHibernate. OnPreInit reads the form id from the query string and
 * OnInit loads the form into the shared form field, which every later step uses. LoadForm fills
 * the hidden fields. SaveForm parses them, updates or adds objects and their fields, deletes the
 * listed objects and fields, commits, and then removes submission values of the deleted fields.
 * Each save handler calls SaveForm before LoadForm, so the page shows the state just saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate;

namespace ZalmeTra.App.Forms
{
    [AspAuthorize(UserRole.Administrator)]

    public partial class Build : GmPage
    {
        /// <summary>
        /// Stays null unless OnPreInit finds a non-empty formId in the query string.
        /// </summary>
        private int? formId = null;
        /// <summary>
        /// Loaded once per request in OnInit and shared by LoadForm, SaveForm and GetExistingField;
        /// objects are matched and changed on this instance.
        /// </summary>
        private Form form = null;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // A non-numeric value makes Convert.ToInt32 throw FormatException; an absent or empty
            // value leaves formId null.
            if (!String.IsNullOrEmpty(Request.QueryString["formId"])) formId = Convert.ToInt32(Request.QueryString["formId"]);
        }

        protected override void OnInit(EventArgs e)
        {
            // OnPreInit runs first, so formId is already parsed here; the page needs a formId in
            // the query string, since Value on a null int? throws InvalidOperationException.
            form = DbSession.Get<Form>(formId.Value);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Page_Load runs before the button handlers, so reloading on postback would overwrite
            // the posted JSON before SaveForm reads it; handlers reload after saving instead.
            if (!Page.IsPostBack) 
            {
                LoadForm();
            }
        }

        #region Event Handlers

        protected void SavePreviewFormHandler(object sender, EventArgs e)
        {
            // Saving before loading sends the client the database ids of newly added objects, so
            // the next save matches them instead of adding them again.
            SaveForm();
            LoadForm();
            // The preview launcher shows only after this save; SaveEditFormHandler hides it again.
            phPreviewLauncher.Visible = true;
        }

        protected void SaveEditFormHandler(object sender, EventArgs e)
        {
            SaveForm();
            LoadForm();
            phPreviewLauncher.Visible = false;
        }

        protected void SaveExitFormHandler(object sender, EventArgs e)
        {
            SaveForm();
            // No reload is needed here because the browser is sent to the grant list.
            Response.Redirect("~/Grants/List.aspx");

        }

        #endregion

        protected void LoadForm() 
        {
            using(ITransaction transaction = DbSession.BeginTransaction()) {
                hfFormId.Value = form.Id.ToString();
                hfLastFormScopeUniqueId.Value = form.LastFormScopeUniqueId.ToString();

                JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
                jsonSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                // Objects go out ordered by Position, with camelCase property names and
                // indentation; SaveForm reads this same hidden field back.
                hfFormObjectsJson.Value = JsonConvert.SerializeObject(form.Objects.OrderBy(x => x.Position), Newtonsoft.Json.Formatting.Indented, jsonSettings);
                // The pending deletion lists start empty on each load, so ids deleted by an
                // earlier save are not sent again.
                hfDeletedFormObjectsJson.Value = "[]";
                hfDeletedFormFieldsJson.Value = "[]";

                ltrGrantName.Text = form.Grant.Name;
            }
        }

        protected void SaveForm() 
        {
            // All three hidden fields are parsed before the transaction opens; the deletion lists
            // hold "[]" when nothing was removed.
            IList<IFormObject> deserializedFormObjects = FormObjectHelper.DeserializeFromJsonArray(hfFormObjectsJson.Value);
            IList<IFormObject> deletedFormObjects = FormObjectHelper.DeserializeFromJsonArray(hfDeletedFormObjectsJson.Value);
            IList<IFormField> deletedFormFields = FormFieldHelper.DeserializeFromJsonArray(hfDeletedFormFieldsJson.Value);
            
            // Collects the ids of every field removed in this save, from deleted objects and from
            // deleted fields, for the submission-value cleanup after the commit.
            List<int> objectFieldIds = new List<int>();
            int lastFormScopeUniqueId = Convert.ToInt32(hfLastFormScopeUniqueId.Value);

            using (ITransaction transaction = DbSession.BeginTransaction())
            {
                form.LastFormScopeUniqueId = lastFormScopeUniqueId;

                // Each posted object is matched to a stored one by Id, and no match means it is
                // new. For example, an object posted with Id -3 is not in form.Objects, so it is
                // added itself with Id 0, and SaveFields then matches its fields against
                // themselves.
                foreach (FormObjectBase dirtyObject in deserializedFormObjects)
                {
                    FormObjectBase existingFormObject = form.Objects.FirstOrDefault(x => x.Id == dirtyObject.Id);

                    if (existingFormObject != null)
                    {
                        existingFormObject.Name = dirtyObject.Name;
                        // The posted object must be the same concrete type as the stored one; see
                        // MapObjectProperties.
                        MapObjectProperties(existingFormObject, dirtyObject);
                        existingFormObject.Position = dirtyObject.Position;
                                
                    }
                    else
                    {
                        existingFormObject = dirtyObject;
                        existingFormObject.Id = 0; // Save as a new form object.
                        existingFormObject.Form = form;
                        form.Objects.Add(existingFormObject);
                    }

                    // Save fields
                    SaveFields(dirtyObject, existingFormObject);

                   
                }

                // Deletions run after the updates, and posted ids with no stored match are
                // skipped.
                foreach (FormObjectBase deletedFormObject in deletedFormObjects)
                {
                    FormObjectBase existingObject = form.Objects.FirstOrDefault(x => x.Id == deletedFormObject.Id);

                    if (existingObject != null)
                    {
                        // Field ids are read before the object is removed and deleted, while its
                        // fields are still reachable through it.
                        objectFieldIds.AddRange(GetFieldIds(existingObject));
                        form.Objects.Remove(existingObject);
                        DbSession.Delete(existingObject);
                    }
                }

                // GetExistingField searches form.Objects as it stands after the updates and object
                // deletions above, so fields of objects deleted in this save are no longer found.
                foreach (FormFieldBase deletedFormField in deletedFormFields)
                {
                    FormFieldBase existingField = GetExistingField(deletedFormField.Id);

                    if (existingField != null)
                    {
                        // Fields of checkbox and table objects are also removed from their
                        // parent's list; the field of a single-field object is only deleted.
                        if (existingField.FormObject is CheckboxesObject) ((CheckboxesObject)existingField.FormObject).Fields.Remove((CheckboxField)existingField);
                        else if (existingField.FormObject is TableObject) ((TableObject)existingField.FormObject).Fields.Remove((TextBoxField)existingField);
                        
                        objectFieldIds.Add(existingField.Id);
                        DbSession.Delete(existingField);
                    }
                }
                
                // Saves the form with its changed Objects collection inside the same transaction,
                // then commits.
                DbSession.SaveOrUpdate(form);
                transaction.Commit();
            }

            // The guard stops the statement from running with an empty IN list. For example, ids
            // 12 and 15 give DELETE FROM Gm_SubmissionValues WHERE FieldId IN (12,15); it runs
            // after the commit, outside the transaction.
            if(objectFieldIds.Count > 0) {
                // Delete obsolete submission values.
                string deleteSql = string.Format("DELETE FROM Gm_SubmissionValues WHERE FieldId IN ({0})", string.Join(",", objectFieldIds.Select(x => x.ToString()).ToArray()));
                DbSession
                .CreateSQLQuery(deleteSql)
                .ExecuteUpdate();
            }
        }

       
        #region Utilities

        /// <summary>
        /// Dispatches on the stored object's concrete type and replaces its Properties with the
        /// posted ones. The posted object must be the same type, or the as cast yields null and
        /// reading Properties throws NullReferenceException. Types not listed are left unchanged.
        /// </summary>
        private void MapObjectProperties(FormObjectBase target, FormObjectBase source)
        {
            if (target is SingleLineTextObject) (target as SingleLineTextObject).Properties = (source as SingleLineTextObject).Properties;
            else if (target is DateObject) (target as DateObject).Properties = (source as DateObject).Properties;
            else if (target is EmailAddressObject) (target as EmailAddressObject).Properties = (source as EmailAddressObject).Properties;
            else if (target is ParagraphTextObject) (target as ParagraphTextObject).Properties = (source as ParagraphTextObject).Properties;
            else if (target is DropDownObject) (target as DropDownObject).Properties = (source as DropDownObject).Properties;
            else if (target is FileUploadObject) (target as FileUploadObject).Properties = (source as FileUploadObject).Properties;
            else if (target is PredefinedTextObject) (target as PredefinedTextObject).Properties = (source as PredefinedTextObject).Properties;
            else if (target is LineBreakObject) (target as LineBreakObject).Properties = (source as LineBreakObject).Properties;
            else if (target is PageBreakObject) (target as PageBreakObject).Properties = (source as PageBreakObject).Properties;
            else if (target is SeparatorObject) (target as SeparatorObject).Properties = (source as SeparatorObject).Properties;
            else if (target is PdfAnchorObject) (target as PdfAnchorObject).Properties = (source as PdfAnchorObject).Properties;
            else if (target is CheckboxesObject) (target as CheckboxesObject).Properties = (source as CheckboxesObject).Properties;
            else if (target is TableObject) (target as TableObject).Properties = (source as TableObject).Properties;
        }

        /// <summary>
        /// Uses the same dispatch for fields and is called from SaveFields for single-field
        /// objects; field types not listed keep their properties.
        /// </summary>
        private void MapFieldProperties(IFormField target, IFormField source)
        {
            if (target is TextBoxField) (target as TextBoxField).Properties = (source as TextBoxField).Properties;
            else if (target is DateField) (target as DateField).Properties = (source as DateField).Properties;
            else if (target is TextAreaField) (target as TextAreaField).Properties = (source as TextAreaField).Properties;
            else if (target is FileUploadField) (target as FileUploadField).Properties = (source as FileUploadField).Properties;
            else if (target is DropDownField) (target as DropDownField).Properties = (source as DropDownField).Properties;
            else if (target is CheckboxField) (target as CheckboxField).Properties = (source as CheckboxField).Properties;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Copies a posted object's field data onto the stored object, which is the posted object
        /// itself when it is new. A single-field object updates its one field in place, while table
        /// and checkbox objects match each posted field by Id and add unmatched ones with Id 0.
        /// Objects of other types are left alone.
        /// </summary>
        private void SaveFields(FormObjectBase dirtyObject, FormObjectBase formObject)
        {
            if (formObject is ISingleFieldFormObject)
            {
                IFormField deserializedField = null;
                IFormField field = null;
                
                if (formObject is SingleLineTextObject)
                {
                    field = (formObject as SingleLineTextObject).Field;
                    deserializedField = (dirtyObject as SingleLineTextObject).Field;
                }
                else if (formObject is DateObject)
                {
                    field = (formObject as DateObject).Field;
                    deserializedField = (dirtyObject as DateObject).Field;
                }
                else if (formObject is EmailAddressObject)
                {
                    field = (formObject as EmailAddressObject).Field;
                    deserializedField = (dirtyObject as EmailAddressObject).Field;
                }
                else if (formObject is FileUploadObject)
                {
                    field = (formObject as FileUploadObject).Field;
                    deserializedField = (dirtyObject as FileUploadObject).Field;
                }
                else if (formObject is ParagraphTextObject)
                {
                    field = (formObject as ParagraphTextObject).Field;
                    deserializedField = (dirtyObject as ParagraphTextObject).Field;
                }
                else if (formObject is DropDownObject)
                {
                    field = (formObject as DropDownObject).Field;
                    deserializedField = (dirtyObject as DropDownObject).Field;

                    // Choices are merged by Id, and choices missing from the posted list stay on
                    // the field.
                    foreach (Choice dirtyChoice in ((DropDownField)deserializedField).Choices)
                    {
                        Choice existingChoice = ((DropDownField)field).Choices.FirstOrDefault(x => x.Id == dirtyChoice.Id);

                        if (existingChoice != null)
                        {
                            // A negative id becomes 0, the value that marks a record to be saved
                            // as new.
                            existingChoice.Id = existingChoice.Id < 0 ? 0 : existingChoice.Id;
                            existingChoice.Field = (FormFieldBase)field;
                            existingChoice.Text = dirtyChoice.Text;
                            existingChoice.Position = dirtyChoice.Position;
                            existingChoice.Active = dirtyChoice.Active;
                        }
                        else
                        {
                            existingChoice = dirtyChoice;
                            existingChoice.Id = 0; // Save as a new choice.
                            existingChoice.Field = (FormFieldBase)field;
                            ((DropDownField)field).Choices.Add(existingChoice);
                        }
                    }
                }

                // For a new object, field and deserializedField are the same instance, so this
                // line turns a negative posted id into 0 and the copies below change nothing.
                field.Id = field.Id < 0 ? 0 : field.Id;
                field.FormObject = formObject;
                field.Key = deserializedField.Key;
                field.Name = deserializedField.Name;
                // MapFieldProperties needs both fields to be the same concrete type.
                MapFieldProperties(field, deserializedField);
                field.Position = deserializedField.Position;
                
            }
            else if (formObject is TableObject)
            {
                // When the object is new, both sides are the same Fields list, so every posted
                // field finds itself and only has its id normalized.
                foreach (var dirtyField in (dirtyObject as TableObject).Fields)
                {
                    TextBoxField existingField = (formObject as TableObject).Fields.FirstOrDefault(x => x.Id == dirtyField.Id);

                    if (existingField != null)
                    {
                        existingField.Id = existingField.Id < 0 ? 0 : existingField.Id;
                        existingField.FormObject = formObject;
                        existingField.Key = dirtyField.Key;
                        existingField.Name = dirtyField.Name;
                        existingField.Properties = dirtyField.Properties;
                        existingField.Position = dirtyField.Position;
                        
                    }
                    else
                    {
                        existingField = dirtyField;
                        existingField.Id = 0; // Save as a new field.
                        existingField.FormObject = formObject;
                        ((TableObject)formObject).Fields.Add(existingField);
                    }
                }
            }
            else if (formObject is CheckboxesObject)
            {
                // Works like the table branch above: posted checkboxes are matched by Id and new
                // ones are added with Id 0.
                foreach (var dirtyField in (dirtyObject as CheckboxesObject).Fields)
                {
                    CheckboxField existingField = (formObject as CheckboxesObject).Fields.FirstOrDefault(x => x.Id == dirtyField.Id);

                    if (existingField != null)
                    {
                        existingField.Id = existingField.Id < 0 ? 0 : existingField.Id;
                        existingField.FormObject = formObject;
                        existingField.Key = dirtyField.Key;
                        existingField.Name = dirtyField.Name;
                        existingField.Properties = dirtyField.Properties;
                        existingField.Position = dirtyField.Position;
                    }
                    else
                    {
                        existingField = dirtyField;
                        existingField.Id = 0; // Save as a new field.
                        existingField.FormObject = formObject;
                        ((CheckboxesObject)formObject).Fields.Add(existingField);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ids that submission values are stored against: one for single-field types,
        /// all field ids for checkbox and table objects, and an empty list for types with no
        /// fields.
        /// </summary>
        private List<int> GetFieldIds(FormObjectBase formObject) 
        {
            List<int> fieldIds = new List<int>();
            // Single field
            if (formObject is SingleLineTextObject)
            {
                fieldIds.Add((formObject as SingleLineTextObject).Field.Id);
            }
            else if (formObject is DateObject)
            {
                fieldIds.Add((formObject as DateObject).Field.Id);
            }
            else if (formObject is EmailAddressObject)
            {
                fieldIds.Add((formObject as EmailAddressObject).Field.Id);
            }
            else if (formObject is FileUploadObject)
            {
                fieldIds.Add((formObject as FileUploadObject).Field.Id);
            }
            else if (formObject is ParagraphTextObject)
            {
                fieldIds.Add((formObject as ParagraphTextObject).Field.Id);
            }
            else if (formObject is DropDownObject)
            {
                fieldIds.Add((formObject as DropDownObject).Field.Id);
            }

            // Bulk fields
            else if (formObject is CheckboxesObject)
            {
                fieldIds = (formObject as CheckboxesObject).Fields.Select(x => x.Id).ToList();
            }
            else if (formObject is TableObject)
            {
                fieldIds = (formObject as TableObject).Fields.Select(x => x.Id).ToList();
            }
            return fieldIds;
        }

        /// <summary>
        /// Searches the form's objects in order for the first field of a listed type with the given
        /// id; it returns null when none matches, and SaveForm then skips that deletion.
        /// </summary>
        private FormFieldBase GetExistingField(int fieldId)
        {
            foreach (FormObjectBase formObject in form.Objects)
            {
                if (formObject is SingleLineTextObject)
                {
                    if ((formObject as SingleLineTextObject).Field.Id == fieldId) return (formObject as SingleLineTextObject).Field;
                }
                else if (formObject is DateObject)
                {
                    if ((formObject as DateObject).Field.Id == fieldId) return (formObject as DateObject).Field;
                }
                else if (formObject is EmailAddressObject)
                {
                    if ((formObject as EmailAddressObject).Field.Id == fieldId) return (formObject as EmailAddressObject).Field;
                }
                else if (formObject is ParagraphTextObject)
                {
                    if ((formObject as ParagraphTextObject).Field.Id == fieldId) return (formObject as ParagraphTextObject).Field;
                }
                else if (formObject is DropDownObject)
                {
                    if ((formObject as DropDownObject).Field.Id == fieldId) return (formObject as DropDownObject).Field;
                }
                else if (formObject is CheckboxesObject)
                {
                    foreach (var field in (formObject as CheckboxesObject).Fields)
                    {
                        if (field.Id == fieldId) return field;
                    }
                }
                else if (formObject is TableObject)
                {
                    foreach (var field in (formObject as TableObject).Fields)
                    {
                        if (field.Id == fieldId) return field;
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
