/*
 * UsageEstimateException pairs an estimated reading with the text of why it was held back, and can
 * write that pair as a row linked to its estimation run. Before AddUsageEstimateException is
 * called, UsageEstimateHistory.UsageEstimateHistoryKey and EstimatedReading.ReadingKey must
 * already hold the keys to store. UsageEstimateHistory.UsageEstimateException_History reads these
 * rows back by the history key.
 */
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.AssetManagement.Water;

namespace Welririx.MeterManagement.Water
{
    public interface IUsageEstimateException
    {
        IMeterReading EstimatedReading { get; }
        string ExceptionDescription { get; set; }
        IUsageEstimateHistory UsageEstimateHistory { get; }
        Result AddUsageEstimateException();
    }

    /// <summary>
    /// An estimated reading of a run that was held back from billing, and why.
    /// </summary>
    public class UsageEstimateException : IUsageEstimateException
    {
        /// <summary>
        /// Without a reading, the exception starts with a new, empty MeterReading.
        /// </summary>
        public UsageEstimateException() : this(new MeterReading())
        {
        }

        public UsageEstimateException(IMeterReading p_objEstimatedReading)
        {
            EstimatedReading = p_objEstimatedReading;
        }

        public IMeterReading EstimatedReading { get; private set; }
        public string ExceptionDescription { get; set; } = NullDefault.StringDefault;
        /// <summary>
        /// Each exception owns a separate history object, and its key is set by the caller rather
        /// than the run object being shared.
        /// </summary>
        public IUsageEstimateHistory UsageEstimateHistory { get; } = new UsageEstimateHistory();

        public Result AddUsageEstimateException()
        {
            // The new row's own key is not copied back into this object; the method returns
            // Success once the three columns are written.
            System.Data.DataRow l_objRow = Database.AddRow("UsageEstimateException", "UsageEstimateExceptionKey");
            l_objRow["UsageEstimateHistoryKey"] = UsageEstimateHistory.UsageEstimateHistoryKey;
            l_objRow["ReadingKey"] = EstimatedReading.ReadingKey;
            l_objRow["ExceptionDescription"] = ExceptionDescription;
            return Result.Success;
        }
    }
}
