using System;
using System.Collections.Generic;
using RalveZa.UI.Models;

namespace RalveZa.UI.Helpers
{
    /// <summary>
    /// Define performance feed reader contract.
    /// </summary>
    public interface IPerformanceFeedReader
    {
        /// <summary>
        /// read perfromance feed details by aggregated id and organized by date.
        /// </summary>
        /// <returns>dictionary of perfromance feed details.</returns>
        Dictionary<DateTime, List<PerformanceFeedModel>> ReadAggregatedByDate();
    }
}
