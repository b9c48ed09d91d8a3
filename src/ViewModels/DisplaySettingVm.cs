/*
 * Carries one display setting as a key and value, with string identifiers for the setting, its
 * user and its grant.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{
    public class DisplaySettingVm
    {
        public string DisplaySettingId { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string UserId { get; set; }
        public string GrantId { get; set; }
    }
}
