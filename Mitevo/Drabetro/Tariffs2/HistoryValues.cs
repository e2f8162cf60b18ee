using System;
using System.Collections.Generic;
using System.Linq;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;

namespace Mitevo.Drabetro.Tariffs2
{
    /// <summary>
    /// Time-stamped values by rate allowance, merging consecutive ticks into spans.
    /// </summary>
    public class HistoryValues
    {
        private readonly List<HistoryValueItem> m_historyValues = new List<HistoryValueItem>();

        public HistoryValueItem[] History
        {
            get { return m_historyValues.ToArray(); }
        }

        public int Count
        {
            get { return m_historyValues.Count; }
        }

        public decimal TotalValue
        {
            get { return m_historyValues.Sum(item => item.Value); }
        }

        public void AddValue(decimal value, int intervalSecond, RateAllowance rateAllowance)
        {
            var lastValue = m_historyValues.LastOrDefault();
            var to = DateTime.Now;
            var from = to.AddSeconds(-intervalSecond);

            // A new item starts on the first value, a changed allowance, or a gap; e.g. interval 1
            // s, ticks 3 s apart give a gap of 2 s > 1, so a new span.
            if (lastValue == null ||
                lastValue.RateAllowance != rateAllowance ||
                (from - lastValue.To).TotalSeconds > intervalSecond)
            {
                m_historyValues.Add(new HistoryValueItem(from, rateAllowance)
                {
                    To = to,
                    Value = value
                });
                return;
            }

            // Continuous tick under the same allowance: the last span is extended and summed.
            lastValue.To = to;
            lastValue.Value += value;
        }

        public IEnumerable<IGrouping<RateAllowance, HistoryValueItem>> GetHistoryGroups()
        {
            return m_historyValues.GroupBy(item => item.RateAllowance);
        }
    }
}
