namespace Veltetor.CSAGA.Commands
{
    public static class Purchase
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class ArticleRequest : CSAGACommand { }
        public class ArticleResponse : CSAGACommand { }
    }
}
