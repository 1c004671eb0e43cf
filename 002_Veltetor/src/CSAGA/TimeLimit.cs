/*
 * Staleness of data kept per type: a type registered with a limit in seconds turns overdue that
 * long after it was last marked fresh; any registered type is overdue until marked fresh and
 * whenever it is marked overdue.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA
{
    public class TimeLimit
    {
        private Dictionary<Type, int> limits = new Dictionary<Type, int>();
        private Dictionary<Type, DateTime> freshTimes = new Dictionary<Type, DateTime>();

        public void Add(Type type, int seconds)
        {
            limits[type] = seconds;
        }

        public void Add(Type type)
        {
            Add(type, 0);
        }

        public bool IsOverdue(Type type)
        {
            DateTime freshTime;
            if (!freshTimes.TryGetValue(type, out freshTime))
            {
                return true;
            }
            int seconds = 0;
            limits.TryGetValue(type, out seconds);
            return seconds > 0 && freshTime.AddSeconds(seconds) < Global.Service.CurrentTime;
        }

        public void SetIsOverdue(Type type, bool isOverdue)
        {
            if (isOverdue)
            {
                freshTimes.Remove(type);
            }
            else
            {
                freshTimes[type] = Global.Service.CurrentTime;
            }
        }
    }
}
