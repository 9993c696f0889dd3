using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.AssetManagement.Water;

namespace Welririx.MeterManagement.Water
{
    public interface IUsageEstimationSetup
    {
        string EstimationRuleGroup { get; }
        int NumberOfReadings { get; }
        double HighUsageLimit { get; }
        Result CopyFrom(IUsageEstimationSetup p_objSetup);
        Result DefaultCycleRouteEstimation(bool p_bHighRegister, int p_iAddressKey, int p_iPosition, IMeterReading p_objReading, ref double p_dEstimate, ref bool p_bIsHigh, ref string p_sException);
    }

    public interface IUsageEstimationSetupCollection
    {
        int Count { get; }
        IUsageEstimationSetup this[int p_iIndex] { get; }
        Result Load();
    }

    /// <summary>
    /// How usage is estimated: the average of the last NumberOfReadings readings, flagged when it
    /// is above HighUsageLimit.
    /// </summary>
    public class UsageEstimationSetup : IUsageEstimationSetup
    {
        public string EstimationRuleGroup { get; set; } = NullDefault.StringDefault;
        public int NumberOfReadings { get; set; }
        public double HighUsageLimit { get; set; }

        public Result CopyFrom(IUsageEstimationSetup p_objSetup)
        {
            EstimationRuleGroup = p_objSetup.EstimationRuleGroup;
            NumberOfReadings = p_objSetup.NumberOfReadings;
            HighUsageLimit = p_objSetup.HighUsageLimit;
            return Result.Success;
        }

        /// <summary>
        /// The estimate is the average usage (high usage for the high register) of the last
        /// NumberOfReadings readings at the address and position dated before the reading's date,
        /// 0 where there are none. Every call sets p_bIsHigh; a high estimate also gets its text.
        /// </summary>
        public Result DefaultCycleRouteEstimation(bool p_bHighRegister, int p_iAddressKey, int p_iPosition, IMeterReading p_objReading, ref double p_dEstimate, ref bool p_bIsHigh, ref string p_sException)
        {
            List<double> l_dUsages = Database.Rows("MeterReading")
                .Where(r => (int)r["AddressKey"] == p_iAddressKey && (int)r["Position"] == p_iPosition && (System.DateTime)r["ReadingDateTime"] < p_objReading.ReadingDateTime)
                .OrderByDescending(r => (System.DateTime)r["ReadingDateTime"]).Take(NumberOfReadings)
                .Select(r => (double)r[p_bHighRegister ? "HighUsage" : "Usage"]).ToList();
            p_dEstimate = l_dUsages.Count > 0 ? l_dUsages.Average() : NullDefault.DoubleDefault;
            p_bIsHigh = p_dEstimate > HighUsageLimit;
            if (p_bIsHigh)
            {
                p_sException = "Estimated usage " + p_dEstimate + " is above the high usage limit " + HighUsageLimit + ".";
            }
            return Result.Success;
        }
    }

    /// <summary>
    /// Every setup, newest (highest key) first.
    /// </summary>
    public class UsageEstimationSetupCollection : List<IUsageEstimationSetup>, IUsageEstimationSetupCollection
    {
        public Result Load()
        {
            Clear();
            AddRange(Database.Rows("UsageEstimationSetup").OrderByDescending(r => (int)r["UsageEstimationSetupKey"])
                .Select(r => new UsageEstimationSetup { EstimationRuleGroup = (string)r["EstimationRuleGroup"], NumberOfReadings = (int)r["NumberOfReadings"], HighUsageLimit = (double)r["HighUsageLimit"] }));
            return Result.Success;
        }
    }
}
