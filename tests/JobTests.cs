/*
 * Runs the estimation, lookup and info-viewer applets through a WebHost, the way the console
 * drives them, and checks the rows they leave in the Database tables and the text they render.
 * Each test gets a fresh class instance, so the constructor copies the sample XML to its own temp
 * file and opens a host on it, and Dispose deletes that file. Tests act only through Open, Set,
 * Click, Select and Close, then inspect Show, the captured output or Database. Parallel runs are
 * disabled because every test reads and edits the same static Database.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Tests
{
    /// <summary>The jobs, driven through the host as the console drives them, on a copy of the sample data.</summary>
    public class JobTests : IDisposable
    {
        private const string m_ESTIMATE = "Welririx.MeterManagement.Water.UsageEstimateApplet";
        private const string m_LOOKUP = "Welririx.MeterManagement.Water.WaterUsageEstimateLookupApplet";
        /// <summary>
        /// GetTempFileName already creates an empty file, so the copy in the constructor must pass
        /// overwrite true.
        /// </summary>
        private readonly string m_sFile = Path.GetTempFileName();
        /// <summary>
        /// Holds everything the host writes, such as message boxes, tab titles and confirmations,
        /// for tests that match on that text.
        /// </summary>
        private readonly StringWriter m_objOut = new StringWriter();
        private readonly WebHost m_objHost;
        /// <summary>
        /// A date a week ahead passes the applet's today-or-later check, and the yyyy-MM-dd form
        /// serves both as typed input and as the key that Reading matches on.
        /// </summary>
        private readonly string m_sDate = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd");

        public JobTests()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.xml"), m_sFile, true);
            m_objHost = new WebHost(m_sFile, m_objOut);
        }

        public void Dispose()
        {
            File.Delete(m_sFile);
        }

        /// <summary>
        /// Fails the test with the result's messages, one per line, so a failed host action reports
        /// why.
        /// </summary>
        private void Ok(Result p_objResult)
        {
            Assert.True(p_objResult.IsSuccess, string.Join("\n", p_objResult.Messages));
        }

        private DataRow Reading(int p_iAssetKey)
        {
            // Matches on the date part alone. It returns null when the asset has no reading for
            // the run date and throws if it has more than one.
            return Database.Rows("MeterReading").SingleOrDefault(r => (int)r["AssetKey"] == p_iAssetKey && ((DateTime)r["ReadingDateTime"]).ToString("yyyy-MM-dd") == m_sDate);
        }

        /// <summary>
        /// Opens the estimate applet for cycle C1 and the given route key, then estimates on the
        /// run date. The highest history key is taken as the run just created.
        /// </summary>
        private int Estimate(string p_sRouteKey)
        {
            Ok(m_objHost.Open(m_ESTIMATE, new object[] { "C1", p_sRouteKey }));
            Ok(m_objHost.Set("ebEstimationDate", m_sDate));
            Ok(m_objHost.Click("btnEstimate"));
            return Database.Rows("UsageEstimateHistory").Max(r => (int)r["UsageEstimateHistoryKey"]);
        }

        [Fact]
        public void EstimateWritesReadingsForEveryMeterOfTheCycle()
        {
            int l_iKey = Estimate("0");
            Assert.Contains("lblUsageEstimationKey = \"" + l_iKey + "\"", m_objHost.Show());
            // Disposing the host and reopening the copied file makes the checks below read the
            // reopened data rather than the host's session.
            m_objHost.Dispose();
            Database.Open(m_sFile);

            DataRow l_objSingle = Reading(10);
            // The single-register meter 10 gets every estimate, cycle and ready-to-bill flag, and
            // its billable usage equals its usage of 35.
            Assert.Equal(new object[] { 1275.0, 35.0, 35.0, true, true, true }, new[] { "Reading", "Usage", "BillableUsage", "IsEstimate", "IsCycle", "IsReadyToBill" }.Select(c => l_objSingle[c]));
            DataRow l_objDual = Reading(11);
            Assert.Equal(new object[] { 560.0, 135.0, 10.0, 10.0 }, new[] { "Reading", "HighReading", "HighUsage", "HighBillableUsage" }.Select(c => l_objDual[c]));
            DataRow l_objHigh = Reading(12);
            // Meter 12's estimate is held back from billing, and its exception text carries the
            // value 160.
            Assert.False((bool)l_objHigh["IsReadyToBill"]);
            Assert.Equal(3490.0, l_objHigh["Reading"]);
            Assert.Contains("160", Database.Rows("UsageEstimateException").Single(r => (int)r["ReadingKey"] == (int)l_objHigh["ReadingKey"])["ExceptionDescription"].ToString());
            Assert.Equal(2, Database.Find("UsageEstimateHistory", "UsageEstimateHistoryKey", l_iKey)["NumberOfEstimations"]);
            // Asset 14 gets no reading for the run date even though the whole cycle was estimated.
            Assert.Null(Reading(14));
        }

        [Fact]
        public void RouteKeyAboveOneEstimatesThatRouteOnly()
        {
            // Route key 3 selects route R-102: its meter 13 is read and meter 10 is not.
            int l_iKey = Estimate("3");
            Assert.NotNull(Reading(13));
            Assert.Null(Reading(10));
            Assert.Equal("R-102", Database.Find("UsageEstimateHistory", "UsageEstimateHistoryKey", l_iKey)["RouteId"]);
        }

        [Fact]
        public void ASingleRegisterMeterBesideADualOneKeepsNoHighRegister()
        {
            // Adds meter 15 on route 2, beside the dual-register meter 11, with one earlier
            // reading of 40 and usage 20. The expected reading of 60 equals that 40 plus the 20.
            Database.Data.Tables["WaterMeter"].Rows.Add(15, "SingleRegister");
            Database.Data.Tables["LocationHistory"].Rows.Add(15, 2, 2, new DateTime(2020, 1, 1));
            Database.Data.Tables["MeterReading"].Rows.Add(30, 15, 2, 2, new DateTime(2026, 11, 1), 40.0, 20.0, 20.0, 0.0, 0.0, 0.0, false, false, true);
            Estimate("2");
            Assert.Equal(new object[] { 60.0, 0.0, 0.0 }, new[] { "Reading", "HighReading", "HighUsage" }.Select(c => Reading(15)[c]));
        }

        [Fact]
        public void AMeterWithNoEarlierReadingFailsTheRun()
        {
            // ToList takes the rows first so that deleting them does not change the sequence being
            // enumerated.
            foreach (DataRow l_objRow in Database.Rows("MeterReading").Where(r => (int)r["AssetKey"] == 10).ToList())
            {
                l_objRow.Delete();
            }
            Ok(m_objHost.Open(m_ESTIMATE, new object[] { "C1", "0" }));
            Ok(m_objHost.Set("ebEstimationDate", m_sDate));
            Result l_objResult = m_objHost.Click("btnEstimate");
            Assert.Contains(l_objResult.Messages, m => m.Contains("No reading of asset 10"));
            // A failed run shows no confirmation. Meter 11, which a successful cycle run reads,
            // gets nothing, so the failure leaves no partial readings.
            Assert.DoesNotContain("Confirmation", m_objOut.ToString());
            Assert.Null(Reading(11));
        }

        [Fact]
        public void HighRegisterAloneFlagsTheReadingWithItsOwnText()
        {
            // Only the high register is raised, so the exception must come from it with its own
            // usage 200 in the text.
            foreach (DataRow l_objRow in Database.Rows("MeterReading").Where(r => (int)r["AssetKey"] == 11))
            {
                l_objRow["HighUsage"] = 200.0;
            }
            Estimate("2");
            DataRow l_objDual = Reading(11);
            Assert.False((bool)l_objDual["IsReadyToBill"]);
            Assert.Contains("usage 200", Database.Rows("UsageEstimateException").Single(r => (int)r["ReadingKey"] == (int)l_objDual["ReadingKey"])["ExceptionDescription"].ToString());
        }

        [Fact]
        public void PastDateIsRejectedAndNothingSaved()
        {
            int l_iRuns = Database.Rows("UsageEstimateHistory").Count();
            Ok(m_objHost.Open(m_ESTIMATE, new object[] { "C1", "0" }));
            Ok(m_objHost.Set("ebEstimationDate", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));
            // The rejection appears as a message box in the output, not as a failed Result, so the
            // click itself still succeeds.
            Ok(m_objHost.Click("btnEstimate"));
            Assert.Contains("message box: Usage Estimation: The estimation date must be today or later.", m_objOut.ToString());
            Assert.Equal(l_iRuns, Database.Rows("UsageEstimateHistory").Count());
            // Closing the message box leaves the estimation view open.
            Ok(m_objHost.Close());
            Assert.Contains("Cycle/Route Estimation", m_objHost.Show());
        }

        [Fact]
        public void WithNoSetupEstimateIsDisabledAndTheDialogClosesWithTheMessage()
        {
            Database.Data.Tables["UsageEstimationSetup"].Clear();
            Ok(m_objHost.Open(m_ESTIMATE, new object[] { "C1", "0" }));
            Assert.Contains("No usage estimation setup is defined.", m_objHost.Show());
            // With no setup row the estimate button is disabled, so clicking it fails.
            Assert.False(m_objHost.Click("btnEstimate").IsSuccess);
            Ok(m_objHost.Close());
            // Closing the dialog that shows the message also closes the applet, leaving no views.
            Assert.Empty(m_objHost.Views);
        }

        [Fact]
        public void InfoViewerShowsTheRunItsExceptionsAndTheirReadings()
        {
            int l_iKey = Estimate("0");
            Ok(m_objHost.Click("btnEstimationHistory"));
            Ok(m_objHost.Click("tabEstimationHistory"));
            string l_sHistory = m_objHost.Show();
            foreach (string l_sValue in new[] { "ebEstimationHistory = \"" + l_iKey, "ebEstimationDate = \"" + m_sDate, "ebEstimationRuleGroup = \"AVG3", "ebCycle = \"C1", "ebNoOfEstimations = \"2" })
            {
                Assert.Contains(l_sValue, l_sHistory);
            }
            Ok(m_objHost.Click("tabExceptions"));
            int l_iReading = (int)Reading(13)["ReadingKey"];
            // Meter 13's estimated usage of 130 is listed as an exception of this run against its
            // reading key.
            Assert.Contains("| 13 | " + l_iReading + " | Estimated usage 130", m_objHost.Show());
            // Selecting and clicking the first exception row opens that reading's detail view.
            Ok(m_objHost.Select("grdException", 1));
            Ok(m_objHost.Click("grdException"));
            Assert.Contains("lblReadingKey = \"" + l_iReading, m_objHost.Show());
            Ok(m_objHost.Close());

            // Run 3 belongs to cycle C2 and has no estimated-usage exceptions.
            Ok(m_objHost.Click("btnInfoPrevious", "3"));
            Assert.DoesNotContain("Estimated usage", m_objHost.Show());
            Assert.Contains("ebCycle = \"C2", m_objHost.Show());
        }

        [Fact]
        public void InfoViewerRejectsKeysOfOneOrLess()
        {
            // A key of 1 is refused before any view opens.
            Result l_objResult = m_objHost.Open("Welririx.MeterManagement.Water.WaterUsageEstimateInfoviewerApplet", new object[] { "1" });
            Assert.Contains(l_objResult.Messages, m => m.Contains("Not a valid UsageEstimateHistoryKey"));
            Assert.Empty(m_objHost.Views);
        }

        [Fact]
        public void LookupFindsRunsByEachCriterion()
        {
            Ok(m_objHost.Open(m_LOOKUP, new object[0]));
            Assert.Contains("tab title: Lookup Usage Estimation History", m_objOut.ToString());
            Assert.Contains("SearchDefaultNavBar_SearchSelectButton [hidden]", m_objHost.Show());
            // Each tuple gives a box, a value and the expected row count. The box is cleared after
            // each search so only one criterion applies at a time, and the empty cycle at the end
            // matches both runs.
            foreach (var l_objCase in new[] { Tuple.Create("ebCycle", "C2", 1), Tuple.Create("ebRoute", "R-201", 1), Tuple.Create("ebEstimationHistory", "2", 1), Tuple.Create("ebEstimationDate", "2026-11-01", 2), Tuple.Create("ebCycle", "", 2) })
            {
                Ok(m_objHost.Set(l_objCase.Item1, l_objCase.Item2));
                Ok(m_objHost.Click("SearchDefaultNavBar_SearchSearchButton"));
                Assert.Equal(l_objCase.Item3, Grid("gcUsageEstimateResults").State.Rows.Count);
                Ok(m_objHost.Set(l_objCase.Item1, ""));
            }
            // A non-integer key is not searched. The box is marked with a validation message
            // instead.
            Ok(m_objHost.Set("ebEstimationHistory", "x2"));
            Ok(m_objHost.Click("SearchDefaultNavBar_SearchSearchButton"));
            Assert.Contains("ebEstimationHistory = \"x2\" [Enter a valid Int32.]", m_objHost.Show());
        }

        private UI.Web.Controls.Grid Grid(string p_sID)
        {
            // Searches every open view for the ID, and Single throws unless exactly one view holds
            // it.
            return (UI.Web.Controls.Grid)m_objHost.Views.Select(v => WebHost.Find(v.Root, p_sID)).Single(c => c != null);
        }

        [Fact]
        public void PopupsFillTheLookupBoxes()
        {
            Ok(m_objHost.Open(m_LOOKUP, new object[0]));
            // Clicking an empty key box opens a popup listing both runs, and choosing row 1 writes
            // key 3 back and focuses the box.
            Ok(m_objHost.Click("ebEstimationHistory"));
            Assert.Equal(2, Grid("grdUsageEstimateHistory").State.Rows.Count);
            Ok(m_objHost.Select("grdUsageEstimateHistory", 1));
            Ok(m_objHost.Click("SearchDefaultNavBar_SearchSelectButton"));
            Assert.Contains("focus: ebEstimationHistory", m_objHost.Show());
            Assert.Contains("ebEstimationHistory = \"3\"", m_objHost.Show());
            Ok(m_objHost.Set("ebEstimationHistory", "2"));
            // With a value already typed, the popup lists only the matching run.
            Ok(m_objHost.Click("ebEstimationHistory"));
            Assert.Equal(2, Grid("grdUsageEstimateHistory").State.Rows.Single().Key);
            Ok(m_objHost.Close());

            Ok(m_objHost.Set("ebRoute", "R-102"));
            Ok(m_objHost.Click("ebRoute"));
            Assert.Equal("R-102", Grid("grdRoute").State.Rows.Single().Cells[0].Value);
            Ok(m_objHost.Close());
            Ok(m_objHost.Set("ebRoute", ""));
            Ok(m_objHost.Click("ebRoute"));
            // With the route box empty, row 2 of the route popup is R-201.
            Ok(m_objHost.Select("grdRoute", 2));
            Ok(m_objHost.Click("SearchDefaultNavBar_SearchSelectButton"));
            Assert.Contains("ebRoute = \"R-201\"", m_objHost.Show());
        }
    }
}
