using SyteZa.DORLELIO.Common;
using Mitevo.Drabetro.Tariffs2.ServiceTypes;
using System;

namespace Mitevo.Drabetro.Tariffs2
{
	/// <summary>
	/// Элемент для истории изменения значения мведача
	/// </summary>
  public class HistoryValueItem
  {
    /// <summary>
    /// To and Value stay settable because the interval end and the amount are filled in after the
    /// item is created.
    /// </summary>
    public RateAllowance RateAllowance { get; private set; }
    public DateTime From { get; private set; }
    public DateTime To { get; set; }

    public decimal Value { get; set; }

    public HistoryValueItem(DateTime dateFrom, RateAllowance rateAllowance)
    {
      From = dateFrom;
      RateAllowance = rateAllowance;
    }
  }
}
