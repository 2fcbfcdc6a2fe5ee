/*
 * Holds one operation record for the reconnect operation list, storing the five values read for it
 * and casting the operation byte to _PaiOper.
 */
namespace xuelch
{
    public class Reconnect_oper
    {
        public sbyte pai_val;
        public short pai_index;
        public _PaiOper oper;
        public sbyte site;
        public sbyte hold;
        public Reconnect_oper(sbyte in_paival,short in_paiindex,sbyte in_oper,sbyte in_site,sbyte in_hold)
        {
            this.pai_val = in_paival;
            this.pai_index = in_paiindex;
            this.oper = (_PaiOper)in_oper;
            this.site = in_site;
            this.hold = in_hold;
        }
    }
}
