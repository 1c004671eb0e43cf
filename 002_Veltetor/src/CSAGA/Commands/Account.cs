namespace Veltetor.CSAGA.Commands
{
    public static class Account
    {
        public class CreateRequest : CSAGACommand { }
        public class CreateResponse : CSAGACommand { }
        public class LoginRequest : CSAGACommand { }
        public class LoginResponse : CSAGACommand { }
        public class InitRequest : CSAGACommand { }
        public class InitResponse : CSAGACommand { }
        public class PublishRequest : CSAGACommand { }
        public class PublishResponse : CSAGACommand { }
        public class TransferBeginRequest : CSAGACommand { }
        public class TransferBeginResponse : CSAGACommand { }
        public class TransferEndRequest : CSAGACommand { }
        public class TransferEndResponse : CSAGACommand { }
    }
}
