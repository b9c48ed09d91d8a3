/*
 * Produces small HTML snippets for form inputs, finds posted values by field id, and turns JSON
 * into form field objects. A JSON array is split into its top-level objects by counting braces.
 * Each object is then read for its "fieldType" property, which names a class in the
 * ZalmeTra.App.Models namespace of this assembly, and is deserialized into that class with
 * camel-case property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Web;
using System.Reflection;
using System.Collections.Specialized;
using ZalmeTra.App.Models;
using NHibernate;

namespace ZalmeTra.App.Helpers {
    public class FormFieldHelper {
        public static string TextBoxMarkup(string id, string value, int width) {
            return string.Format("<input id=\"{0}\" type=\"text\" value=\"{1}\" style=\"width: {2}px;\" />", id, value.HtmlEncode(), width);
        }

        public static string CheckboxMarkup(string id, string label, bool isChecked) {

            return CheckboxMarkup(id, label, isChecked, true);
        }

        /// <summary>
        /// The label text comes first and the input is nested inside the label. The id and label
        /// are inserted into the markup without encoding.
        /// </summary>
        public static string CheckboxMarkup(string id, string label, bool isChecked, bool inline) {
            string markup = string.Empty;
            if (inline)
                markup = string.Format("<label class=\"checkbox inline\" for=\"{0}\">{1}", id, label);
            else
                markup = string.Format("<label class=\"checkbox\" for=\"{0}\">{1}", id, label);
            if (isChecked) {
                markup += string.Format("<input id=\"{0}\" type=\"checkbox\" checked=\"true\" />", id);
            } else {
                markup += string.Format("<input id=\"{0}\" type=\"checkbox\" />", id);
            }
            markup += string.Format("</label>", id, label);
            return markup;
        }

        /// <summary>
        /// Returns the value of the first posted key that ends with "Field" plus the id, so
        /// "ctl00$Field7" matches field 7 whatever its prefix. Returns null when no key matches.
        /// </summary>
        public static string GetValueByFieldId(int fieldId, NameValueCollection postedValues) {
            for (int i = 0; i < postedValues.Keys.Count; i++) {
                if (postedValues.Keys[i].EndsWith("Field" + fieldId.ToString())) {
                    return postedValues[postedValues.Keys[i]];
                }
            }
            return null;
        }

        /// <summary>
        /// Characters outside braces, such as the array brackets and commas, are dropped. A nested
        /// object only raises the count, so "[{"a":{"b":1}},{}]" yields two objects. An array with
        /// no objects yields an empty list.
        /// </summary>
        public static List<IFormField> DeserializeFromJsonArray(string value) {
            List<IFormField> list = new List<IFormField>();

            // Parse out each object from the serialized array and pass to the deserialize method
            StringReader sr = new StringReader(value);
            int read = 0;
            int bracketCount = 0;
            StringBuilder sb = new StringBuilder();
            while ((read = sr.Read()) >= 0) {
                if (read == '{') bracketCount++;
                if (bracketCount > 0) sb.Append((char)read);
                if (read == '}') bracketCount--;

                if (bracketCount == 0 && sb.Length > 0) {
                    list.Add(DeserializeFromJson(sb.ToString()));
                    sb.Length = 0;
                }
            }

            return list;
        }

        public static IFormField DeserializeFromJson(string value) {
            string formObjectTypeString = ParseFormObjectTypeFromJson(value);
            Type formObjectType = GetFormObjectTypeFromString(formObjectTypeString);

            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            return (IFormField)JsonConvert.DeserializeObject(value, formObjectType, settings);
        }

        /// <summary>
        /// Type.GetType on an assembly returns null when no class of that name exists in it.
        /// </summary>
        public static Type GetFormObjectTypeFromString(string value) {
            return Assembly.GetExecutingAssembly().GetType("ZalmeTra.App.Models." + value);
        }

        /// <summary>
        /// Checks only the outer object's properties: Skip passes over the value of every other
        /// property, nested objects included. Returns an empty string when the object has no
        /// "fieldType" property.
        /// </summary>
        private static string ParseFormObjectTypeFromJson(string value) {
            StringReader sr = new StringReader(value);
            string fieldType = string.Empty;
            using (JsonReader reader = new JsonTextReader(sr)) {
                while (reader.Read()) {
                    if (reader.TokenType == JsonToken.PropertyName) {
                        if (reader.Value.ToString() == "fieldType") {
                            reader.Read();
                            fieldType = reader.Value.ToString();
                            break;
                        } else {
                            reader.Skip();
                        }
                    }
                }
            }
            return fieldType;
        }

    }
}
