/*
 * When an article of the social shop was last bought.
 */
using System;

namespace Veltetor.CSAGA.Data
{
    public class PurchaseHistory
    {
        public int ID;
        public DateTime Timestamp;
    }
}
