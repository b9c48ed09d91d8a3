using System.Collections.Generic;

namespace ZalmeTra.App.ViewModels
{

    public class DynamicReportVm

    {

        public string Id { get; set; }

        public string Title { get; set; }

        public bool UniqueRowsOnly { get; set; }

        public bool Saved { get; set; }
        public List<DynamicReportExpressionVm> Expressions { get; set; }

        public List<DynamicReportColumnVm> Columns { get; set; }



        /// <summary>
        /// Both lists start empty, so a report with no expressions or columns enumerates as empty.
        /// </summary>
        public DynamicReportVm()

        {

            Expressions = new List<DynamicReportExpressionVm>();

            Columns = new List<DynamicReportColumnVm>();

        }

    }
}
