using System.Collections.Generic;

namespace Veltetor.CSAGA.Commands
{
    public static class Gacha
    {
        public class DrawRequest : CSAGACommand { }
        public class DrawResponse : CSAGACommand
        {
            public List<ISyncData> List;
        }
    }
}
