/*
 * Page-break form object whose Properties are stored as JSON through PropertiesJson, which
 * serializes them on read and replaces them on write.
 */
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
    public class PageBreakObject : FormObjectBase, IStaticFormObject<PageBreakObjectProperties>
    {
        /// <summary>
        /// JsonIgnore keeps this string out of Json.NET output, so the properties are not emitted
        /// twice.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual string PropertiesJson
        {
            get
            {
                return JsonHelper.Serialize(Properties);
            }
            set
            {
                Properties = JsonHelper.Deserialize<PageBreakObjectProperties>(value);
            }
        }

        private PageBreakObjectProperties _properties;
        public virtual PageBreakObjectProperties Properties { get { return _properties; } set { _properties = value; } }

        public PageBreakObject()
        {
            ObjectType = "PageBreakObject";    
        }

        public virtual IFormObject Clone()
        {
            PageBreakObject copy = new PageBreakObject();
            // The new instance has ObjectType set by its constructor before AutoMapper fills it
            // from this one.
            AutoMapper.Mapper.Map<PageBreakObject, PageBreakObject>(this, copy);
            return copy;
        }
    }
}
