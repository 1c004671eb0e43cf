namespace Veltetor.CSAGA.Commands
{
    public class InvalidOperation : CSAGACommand { }
    public class RegularError : CSAGACommand { }
    public class DebugRequest : CSAGACommand { }
    public class DebugResponse : CSAGACommand { }
    public class ReportRequest : CSAGACommand { }
    public class ReportResponse : CSAGACommand { }
    public class MaintenanceMessage : CSAGACommand { }
    public class RestoreRequest : CSAGACommand { }
    public class RestoreResponse : CSAGACommand { }
}
