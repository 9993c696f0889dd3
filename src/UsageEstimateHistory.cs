/*
 * UsageEstimateHistory stores one estimation run as a row keyed by UsageEstimateHistoryKey: it
 * adds, updates or loads that row, and lists the run's exceptions from their own table. Adding
 * first takes the rule group from the newest setup and the route ID from the Route table, and then
 * writes the row. Add and Update both go through Write, so they store the same columns that
 * LoadByKey reads back. The exception list is queried afresh on each read and is not kept on the
 * object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.AssetManagement.Water;

namespace Welririx.MeterManagement.Water
{
    /// <summary>
    /// A reading cycle, named by its code.
    /// </summary>
    public class Cycle
    {
        public string Code { get; set; } = NullDefault.StringDefault;
    }

    public interface IUsageEstimateHistory
    {
        int UsageEstimateHistoryKey { get; set; }
        DateTime UsageEstimateHistoryDateTime { get; set; }
        Cycle Cycle { get; }
        IRoute Route { get; }
        int NumberOfEstimations { get; set; }
        string EstimationRuleGroup { get; set; }
        List<IUsageEstimateException> UsageEstimateException_History { get; }
        Result AddUsageEstimateHistory();
        Result UpdateUsageEstimateHistory();
        Result LoadByKey();
    }

    /// <summary>
    /// One estimation run: its date, cycle, route, rule group and the number of readings it
    /// estimated without exception.
    /// </summary>
    public class UsageEstimateHistory : IUsageEstimateHistory
    {
        #region constants

        /// <summary>
        /// These table and key column names are shared by Add, Update and LoadByKey.
        /// </summary>
        private const string m_TABLE = "UsageEstimateHistory";
        private const string m_KEY = "UsageEstimateHistoryKey";

        #endregion

        #region properties

        public int UsageEstimateHistoryKey { get; set; }
        public DateTime UsageEstimateHistoryDateTime { get; set; }
        /// <summary>
        /// Cycle and Route cannot be replaced, so callers set Cycle.Code and Route.RouteKey on
        /// these instances before adding the run.
        /// </summary>
        public Cycle Cycle { get; } = new Cycle();
        public IRoute Route { get; } = new Route();
        public int NumberOfEstimations { get; set; }
        public string EstimationRuleGroup { get; set; } = NullDefault.StringDefault;

        /// <summary>
        /// The run's exceptions, each with its estimated reading.
        /// </summary>
        public List<IUsageEstimateException> UsageEstimateException_History
        {
            // Each get builds a new list from the rows whose history key equals this run's key,
            // with one reading lookup per row. Changes made to the returned list are not stored.
            get
            {
                List<IUsageEstimateException> l_objExceptions = new List<IUsageEstimateException>();
                foreach (DataRow l_objRow in Database.Rows("UsageEstimateException").Where(r => (int)r[m_KEY] == UsageEstimateHistoryKey))
                {
                    MeterReading l_objReading = new MeterReading { ReadingKey = (int)l_objRow["ReadingKey"] };
                    // The reading is loaded by its key so that EstimatedReading carries its date,
                    // usages and meter, not just the key.
                    l_objReading.LoadByKey();
                    UsageEstimateException l_objException = new UsageEstimateException(l_objReading);
                    l_objException.ExceptionDescription = (string)l_objRow["ExceptionDescription"];
                    // The exception gets its own history object with only the key set, not this
                    // run object.
                    l_objException.UsageEstimateHistory.UsageEstimateHistoryKey = UsageEstimateHistoryKey;
                    l_objExceptions.Add(l_objException);
                }
                return l_objExceptions;
            }
        }

        #endregion

        #region Add, Update and Load

        /// <summary>
        /// Stores the run with the rule group of the setup in force (the first of the collection)
        /// and the ID of its route, and sets the new key.
        /// </summary>
        public Result AddUsageEstimateHistory()
        {
            Result l_enmResult = Result.Success;
            // The collection loads newest first, so index 0 is the setup with the highest
            // UsageEstimationSetupKey.
            UsageEstimationSetupCollection l_objSetups = new UsageEstimationSetupCollection();
            l_enmResult = l_enmResult + l_objSetups.Load();
            // With no setups, EstimationRuleGroup keeps the value it already had.
            if (l_enmResult.IsSuccess && l_objSetups.Count > 0)
            {
                EstimationRuleGroup = l_objSetups[0].EstimationRuleGroup;
            }
            // The route is looked up only for a key above 1. For example, with RouteKey 1 the
            // stored RouteId is whatever the caller set; if the lookup fails, no row is written.
            if (l_enmResult.IsSuccess && Route.RouteKey > 1)
            {
                l_enmResult = l_enmResult + Route.LoadByKey();
            }
            if (l_enmResult.IsSuccess)
            {
                DataRow l_objRow = Database.AddRow(m_TABLE, m_KEY);
                // The new key is read before Write, so callers can link the run's exceptions to it
                // once the add succeeds.
                UsageEstimateHistoryKey = (int)l_objRow[m_KEY];
                Write(l_objRow);
            }
            return l_enmResult;
        }

        public Result UpdateUsageEstimateHistory()
        {
            // Update only rewrites an existing row; for an unknown key it returns an error and
            // adds nothing.
            DataRow l_objRow = Database.Find(m_TABLE, m_KEY, UsageEstimateHistoryKey);
            if (l_objRow == null)
            {
                return new Result(this, 0, ResultSeverity.Error, "No UsageEstimateHistory " + UsageEstimateHistoryKey + " in UpdateUsageEstimateHistory().");
            }
            Write(l_objRow);
            return Result.Success;
        }

        public Result LoadByKey()
        {
            DataRow l_objRow = Database.Find(m_TABLE, m_KEY, UsageEstimateHistoryKey);
            if (l_objRow == null)
            {
                return new Result(this, 0, ResultSeverity.Error, "No UsageEstimateHistory " + UsageEstimateHistoryKey + " in LoadByKey().");
            }
            UsageEstimateHistoryDateTime = (DateTime)l_objRow["UsageEstimateHistoryDateTime"];
            Cycle.Code = (string)l_objRow["Cycle"];
            // The route's key and ID come from the stored row without calling Route.LoadByKey, so
            // Route.RouteAddresses is not refreshed.
            Route.RouteKey = (int)l_objRow["RouteKey"];
            Route.RouteId = (string)l_objRow["RouteId"];
            NumberOfEstimations = (int)l_objRow["NumberOfEstimations"];
            EstimationRuleGroup = (string)l_objRow["EstimationRuleGroup"];
            return Result.Success;
        }

        /// <summary>
        /// Every column except the key is written from the current properties.
        /// </summary>
        private void Write(DataRow p_objRow)
        {
            p_objRow["UsageEstimateHistoryDateTime"] = UsageEstimateHistoryDateTime;
            p_objRow["Cycle"] = Cycle.Code;
            p_objRow["RouteKey"] = Route.RouteKey;
            p_objRow["RouteId"] = Route.RouteId;
            p_objRow["NumberOfEstimations"] = NumberOfEstimations;
            p_objRow["EstimationRuleGroup"] = EstimationRuleGroup;
        }

        #endregion
    }
}
