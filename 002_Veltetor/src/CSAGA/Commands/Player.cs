namespace Veltetor.CSAGA.Commands
{
    public static class Player
    {
        public class CreateRequest : CSAGACommand { }
        public class CreateResponse : CSAGACommand { }
        public class InitRequest : CSAGACommand { }
        public class InitResponse : CSAGACommand { }
        public class NameRequest : CSAGACommand { }
        public class NameResponse : CSAGACommand { }
    }
}
