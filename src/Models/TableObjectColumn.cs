/*
 * Plain data holder that pairs an integer column identifier with its display title.
 */
using AutoMapper;
using ZalmeTra.App.Helpers;


namespace ZalmeTra.App.Models
{
    public class TableObjectColumn
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
