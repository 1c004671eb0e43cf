/*
 * The static roots the data classes reach: the running game service and the design tables.
 */
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Services;

namespace Veltetor.CSAGA
{
    public static class Global
    {
        public static GameService Service;

        public static Tables Tables
        {
            get { return Tables.Instance; }
        }
    }
}
