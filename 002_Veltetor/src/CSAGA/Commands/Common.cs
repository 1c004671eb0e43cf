/*
 * Messages outside any command group: InvalidOperation, RegularError and MaintenanceMessage, plus
 * Debug, Report and Restore request/response pairs. All are CSAGACommand subclasses with public
 * fields only.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public class InvalidOperation : CSAGACommand
    {
        public string Value;
    }
    public class RegularError : CSAGACommand
    {
        public ErrorCode Status;
        public string Value;
        public ErrorLevel Category;
    }
    public class DebugRequest : CSAGACommand { }
    public class DebugResponse : CSAGACommand { }
    public class ReportRequest : CSAGACommand
    {
        public ReportType Category;
        public string Value;
    }
    public class ReportResponse : CSAGACommand
    {
        /// <summary>
        /// Has the same ReportType field as ReportRequest.Category.
        /// </summary>
        public ReportType Category;
    }
    public class MaintenanceMessage : CSAGACommand { }
    public class RestoreRequest : CSAGACommand
    {
        public List<ISyncData> List;
    }
    public class RestoreResponse : CSAGACommand { }
}
