/*
 * Converts time since the last claim into a material count: minutes capped at FAITH_MAX, divided
 * by FAITH_PERIOD, then raised by a positive bonus; 90 minutes at a period of 30 with bonus 0.5
 * gives 4.5.
 */
using System;

namespace Veltetor.CSAGA.Calc
{
    public class Faith : Calculator
    {
        public Faith()
        {
        }

        public static float MaterialCount(DateTime claimTime, DateTime currentTime, float bonus)
        {
            double elapsedMinutes = Math.Min(currentTime.Subtract(claimTime).TotalMinutes, Tables.GetVariablef(VariableID.FAITH_MAX));
            float count = (float)(elapsedMinutes / Tables.GetVariablef(VariableID.FAITH_PERIOD));
            if (bonus > 0)
            { 
                return count * (1 + bonus);
            }
            return count;
        }

        internal static void Setup()
        {
        }
    }
}
