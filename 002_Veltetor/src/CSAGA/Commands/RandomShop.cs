namespace Veltetor.CSAGA.Commands
{
    public static class RandomShop
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand { }
        public class PurchaseRequest : CSAGACommand
        {
            public int Index;
            public int ID;
        }
        public class PurchaseResponse : CSAGACommand { }
    }
}
