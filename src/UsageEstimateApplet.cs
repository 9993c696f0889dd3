/*
 * Estimates water meter readings for a reading cycle or a single route, and records each run as an
 * estimation history. SetDefaultValues creates the history and setup components and registers them
 * in CompList under their aliases. InitialLoad copies the first loaded estimation setup into the
 * registered setup, and InitView fills in cycle and route and opens the modal page.
 * OnClickEstimate saves the history, estimates each route through EstimateRoute and then opens a
 * confirmation applet. EstimateRoute walks the route addresses to the meters installed there on
 * the estimation date, adds each estimated usage to the previous reading and saves it, then either
 * logs an exception or counts the estimation on the history.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Water;

namespace Welririx.MeterManagement.Water
{
    /// <summary>
    /// Methods fetch the history and setup from CompList by alias, so SetDefaultValues must run
    /// before InitialLoad, InitView or OnClickEstimate can find them. A lookup that finds nothing
    /// ends in a NULLComponent result, or, in InitView, in no field being set.
    /// </summary>
    public class UsageEstimateApplet : VisualApplet
    {
        #region constants

        //Component alias        
        private const string m_USAGEESTIMATEHISTORY = "UsageEstimateHistory";
        /// <summary>
        /// These aliases are the keys under which SetDefaultValues registers the two shared
        /// components and with which the other methods read them back through CompList.GetByID.
        /// </summary>
        private const string m_USAGEESTIMATIONSETUP = "m_UsageEstimationSetup";

        //Economic Component Monikers
        public const string m_USAGEESTIMATEHISTORYMoniker = "Welririx.MeterManagement.Water.UsageEstimateHistory";
        public const string m_USAGEESTIMATIONSETUPMoniker = "Welririx.MeterManagement.Water.UsageEstimationSetup";

        //Collection Monikers
        public const string m_USAGEESTIMATIONSETUPSMoniker = "Welririx.MeterManagement.Water.UsageEstimationSetupCollection";
        public const string m_ROUTESMoniker = "Welririx.MeterManagement.Water.RouteCollection";
        public const string m_ROUTEMoniker = "Welririx.MeterManagement.Water.Route";
        public const string m_METERREADINGMoniker = "Welririx.AssetManagement.Water.MeterReading";
        public const string m_USAGEESTIMATEEXCEPTIONMoniker = "Welririx.MeterManagement.Water.UsageEstimateException";
        public const string m_LOCATIONHISTORIESMoniker = "Welririx.AssetManagement.LocationHistoryCollection";

        //StateValues
        private const String m_SVCycle = "Cycle";
        /// <summary>
        /// Both state keys are cleared together in CleanUpStateSettings.
        /// </summary>
        private const String m_SVRoute = "Route";

        //Pages               
        private const string m_USAGEESTIMATE_Page = "UsageEstimate.aspx";

        /// <summary>
        /// InitView passes this width and height to OpenModalWindow when it opens the estimate
        /// page.
        /// </summary>
        const int m_iHEIGHT = 450;
        const int m_iWIDTH = 500;

        #endregion

        #region properties

        protected override string PageUrl
        {
            // The page sits under the base path, so a PagePath of Meters gives
            // Meters/UsageEstimate.aspx.
            get { return base.PagePath + "/" + m_USAGEESTIMATE_Page; }
        }
        #endregion

        #region Set default values

        /// <summary>
        /// Creates a fresh history and a fresh setup for the current user and registers each under
        /// its alias. A component that NewComponent cannot supply as the expected interface is
        /// skipped without a failure result, so the gap only shows later as a null lookup in
        /// another method.
        /// </summary>
        protected override Welririx.Core.Result SetDefaultValues()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            // Results are added together, so a failure from the base defaults stays in the
            // returned result.
            l_enmResult = l_enmResult + base.SetDefaultValues();

            IUsageEstimateHistory l_objUsageEstHistory = NewComponent(m_USAGEESTIMATEHISTORYMoniker, this.CurrentUser) as IUsageEstimateHistory;
            if (l_objUsageEstHistory != null)
            {
                this.CompList.Add(l_objUsageEstHistory, m_USAGEESTIMATEHISTORY);
            }

            IUsageEstimationSetup l_objUsageEstSetup = NewComponent(m_USAGEESTIMATIONSETUPMoniker, this.CurrentUser) as IUsageEstimationSetup;
            if (l_objUsageEstSetup != null)
            {
                this.CompList.Add(l_objUsageEstSetup, m_USAGEESTIMATIONSETUP);
            }

            return l_enmResult;
        }
        #endregion

        #region CleanUp

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue(m_SVCycle);
            this.ClearStateValue(m_SVRoute);

        }

        #endregion

        #region Initial Load
        /// <summary>
        /// Loads every estimation setup but uses only the first one, at index 0, copying its values
        /// into the registered setup that later estimation runs read.
        /// </summary>
        protected override Welririx.Core.Result InitialLoad()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            l_enmResult = l_enmResult + base.InitialLoad();
            
            //Load the latest estimation setup
            IUsageEstimationSetupCollection l_objUsageEstSetups = NewComponent(m_USAGEESTIMATIONSETUPSMoniker, this.CurrentUser) as IUsageEstimationSetupCollection;
            if (l_objUsageEstSetups != null)
            {
                l_enmResult = l_enmResult + l_objUsageEstSetups.Load();
                if (l_enmResult.IsSuccess)
                {

                    // With no setup at all, the user gets the SETUPNOTDefined message in a box
                    // whose closing also closes this window. The btnEstimate button of
                    // nbUsageEstimate is disabled, so no run can start without a setup.
                    if (l_objUsageEstSetups.Count > 0)
                    {
                        IUsageEstimationSetup l_objUsageEstSetup = CompList.GetByID(m_USAGEESTIMATIONSETUP) as IUsageEstimationSetup;

                        if (l_objUsageEstSetup != null)
                        {
                            l_enmResult = l_enmResult + l_objUsageEstSetup.CopyFrom(l_objUsageEstSetups[0]);
                        }
                    }
                    else
                    {
                        l_enmResult = l_enmResult + DisplayMessage("SETUPNOTDefined", NullDefault.StringDefault, true);
                        Page.AddCommand(new CmdSetInternalButtonDisabled("nbUsageEstimate", "btnEstimate", true));
                    }
                }
                else
                {
                    l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "UsageEstimationSetupCollection component is null in InitialLoad().");
                }
            }
            else
            {
                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "UsageEstimationSetupCollection component is null in InitialLoad().");
            }
            
            return l_enmResult;
        }

        #endregion

        #region InitView
        /// <summary>
        /// Both arguments must be non-null because Equals is called on them. An argument equal to
        /// NullDefault.StringDefault leaves that field of the history unchanged. The route key
        /// arrives as a string and is converted with Converter.CastToInt before it is stored.
        /// </summary>
        public Welririx.Core.Result InitView(string p_sCycle, string p_sRouteKey)
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;

            IUsageEstimateHistory l_objUsageEstHistory = CompList.GetByID(m_USAGEESTIMATEHISTORY) as IUsageEstimateHistory;
            if (l_objUsageEstHistory != null)
            {
                if (!p_sCycle.Equals(NullDefault.StringDefault))
                {
                    l_objUsageEstHistory.Cycle.Code = p_sCycle;
                }
                if (!p_sRouteKey.Equals(NullDefault.StringDefault))
                {
                    l_objUsageEstHistory.Route.RouteKey = Converter.CastToInt(p_sRouteKey);
                }
            }
            // The window opens even when the history lookup found nothing; cycle and route then
            // stay as they were.
            l_enmResult = l_enmResult + OpenModalWindow(PageUrl, m_iWIDTH, m_iHEIGHT, "Cycle/Route Estimation");
            return l_enmResult;

        }
        #endregion

        #region on Estimate
        
        /// <summary>
        /// Checks the estimation date, then saves the history row before estimating so that its key
        /// exists for the exception rows and counters EstimateRoute writes. It then estimates the
        /// routes and opens the confirmation applet only if every step succeeded.
        /// </summary>
        public Welririx.Core.Result OnClickEstimate()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;

            IUsageEstimateHistory l_objUsageEstHistory = CompList.GetByID(m_USAGEESTIMATEHISTORY) as IUsageEstimateHistory;
            if (l_objUsageEstHistory != null)
            {
                // The comparison is against midnight today, so any time today passes. For example,
                // at 15:00 a date of the same day at 08:00 is accepted, while one of the previous
                // day at 23:00 is rejected with ESTIMATIONDATENOTValid and the window stays open.
                if (l_objUsageEstHistory.UsageEstimateHistoryDateTime >= DateTime.Today)
                {
                    l_enmResult = l_enmResult + l_objUsageEstHistory.AddUsageEstimateHistory();

                    if (l_enmResult.IsSuccess)
                    {
                        if (!l_objUsageEstHistory.Route.Equals(NullDefault.StringDefault))
                        {
                            //Cycle/Route estimation
                            IRouteCollection l_objRoutes = NewComponent(m_ROUTESMoniker, this.CurrentUser) as IRouteCollection;
                            if (l_objRoutes != null)
                            {
                                // The route collection is narrowed by the history's cycle code. A
                                // route key is passed only when it is above 1; otherwise only the
                                // cycle is set before Load.
                                l_objRoutes.ReadingCycle = l_objUsageEstHistory.Cycle.Code;
                                if (l_objUsageEstHistory.Route.RouteKey > 1)
                                {
                                    l_objRoutes.RouteKey = l_objUsageEstHistory.Route.RouteKey;
                                }

                                // If this load fails, a FAILEDLoad result is added and no route is
                                // estimated.
                                l_enmResult = l_enmResult + l_objRoutes.Load();

                                if (l_enmResult.IsSuccess)
                                {
                                    // An empty route list estimates nothing and leaves the result
                                    // successful, so the confirmation applet still opens.
                                    if (l_objRoutes.Count > 0)
                                    {
                                        IUsageEstimationSetup l_objUsageEstSetup = CompList.GetByID(m_USAGEESTIMATIONSETUP) as IUsageEstimationSetup;
                                        if (l_objUsageEstSetup != null)
                                        {
                                            // Routes run in collection order. The loop stops at
                                            // the first route whose estimate fails and adds an
                                            // ESTIMATIONException result, so later routes are not
                                            // estimated.
                                            foreach (IRoute l_objRoute in l_objRoutes)
                                            {
                                                l_enmResult = l_enmResult + EstimateRoute(l_objRoute.RouteKey, l_objUsageEstSetup, l_objUsageEstHistory);
                                                if (!l_enmResult.IsSuccess)
                                                {
                                                    l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.ESTIMATIONException, ResultSeverity.Error, "Error occurred while Estimation in OnClickEstimate().");
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "UsageEstimationSetup component is null in OnClickEstimate().");
                                        }
                                    }
                                }
                                else
                                {
                                    l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, " Failed to load RouteCollection component in OnClickEstimate().");
                                }
                            }
                            else
                            {
                                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "RouteCollection component is null in OnClickEstimate().");
                            }
                        }
                        else
                        {
                            //Route estimation
                            IUsageEstimationSetup l_objUsageEstSetup = CompList.GetByID(m_USAGEESTIMATIONSETUP) as IUsageEstimationSetup;
                            if (l_objUsageEstSetup != null)
                            {
                                l_enmResult = l_enmResult + EstimateRoute(Converter.CastToInt(l_objUsageEstHistory.Route), l_objUsageEstSetup, l_objUsageEstHistory);
                            }
                            else
                            {
                                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "UsageEstimateHistory component is null in OnClickEstimate().");
                            }
                        }
                    }

                    if (l_enmResult.IsSuccess)
                    {
                        // The history key is handed to WaterUsageEstimateConfirmationApplet, and
                        // OnCloseConfirmation runs when that applet closes.
                        l_enmResult = l_enmResult + base.CallChildApplet("Welririx.MeterManagement.Water.WaterUsageEstimateConfirmationApplet", new EventDelegate(OnCloseConfirmation), l_objUsageEstHistory.UsageEstimateHistoryKey);
                    }
                }
                else
                {
                    // An invalid date shows a message box without a close handler, so the estimate
                    // window stays open for another try.
                    l_enmResult = l_enmResult + DisplayMessage("ESTIMATIONDATENOTValid", NullDefault.StringDefault, false);
                }
            }
            else
            {
                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "UsageEstimationSetupCollection component is null in OnClickEstimate().");
            }
            return l_enmResult;
        }
        #endregion

        #region OnClose Confirmation
        /// <summary>
        /// Closes the modal estimate window once the confirmation child applet has closed; the
        /// passed arguments are not read.
        /// </summary>
        public Welririx.Core.Result OnCloseConfirmation(params object[] p_UsageEstimateHistory)
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            l_enmResult = l_enmResult + CloseModalView();
            return l_enmResult;
        }

        #endregion

        #region OnClose Message box
        /// <summary>
        /// Handles the message box that DisplayMessage opens when CloseParentWindow is true. It
        /// closes two modal views in turn, the second only if the first closed without error, so
        /// the window under the message box closes too.
        /// </summary>
        public Welririx.Core.Result OnCloseMessageBox(params object[] p_UsageEstimateHistory)
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            l_enmResult = l_enmResult + CloseModalView();
            if (l_enmResult.IsSuccess)
            {
                l_enmResult = l_enmResult + CloseModalView();
            }
            return l_enmResult;
        }
        #endregion

        #region Display Message

        /// <summary>
        /// Loads the localized text for p_sMessageID. When p_sControlID equals
        /// NullDefault.StringDefault, the text is shown in an OK message box titled Usage
        /// Estimation; otherwise it becomes a validation message on that control. Only the message
        /// box path uses CloseParentWindow, and it wires OnCloseMessageBox as the close handler.
        /// p_sControlID must be non-null, since Equals is called on it.
        /// </summary>
        private Welririx.Core.Result DisplayMessage(string p_sMessageID, string p_sControlID, bool CloseParentWindow)
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            string l_sMessage = NullDefault.StringDefault;

            // If the text cannot be loaded, nothing is shown and a FAILEDGeneric result is
            // returned instead.
            l_enmResult = l_enmResult + Welririx.Core.ServerApplication.Strings.LoadLocalString(ref l_sMessage, this, p_sMessageID);
            if (l_enmResult.IsSuccess)
            {
                if (p_sControlID.Equals(NullDefault.StringDefault))
                {
                    if (CloseParentWindow)
                    {
                        l_enmResult = l_enmResult + base.OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.OK, "Usage Estimation", NullDefault.StringDefault, new Welririx.UI.Web.Events.EventDelegate(OnCloseMessageBox), null);
                    }
                    else
                    {
                        l_enmResult = l_enmResult + base.OpenMessageBox(l_sMessage, CmdShowMessageBox.MessageBoxType.OK, "Usage Estimation", NullDefault.StringDefault, null, null);
                    }
                }
                else
                {
                    l_enmResult = l_enmResult + Page.AddCommand(new CmdSetValidationMsg(p_sControlID, l_sMessage));
                }
                // Any failure while showing the message adds a FAILEDGeneric result on top of the
                // failure already collected.
                if (!l_enmResult.IsSuccess)
                {
                    l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Display Message failed in DisplayMessage().");
                }
            }
            else
            {
                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.FAILEDGeneric, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
            }
            return l_enmResult;
        }

        #endregion
        #region EstimateRoute

        /// <summary>
        /// Loads the route by key, then for each route address asks the location histories for the
        /// meters at that address and position on the estimation date, and estimates each meter in
        /// turn. A route without addresses returns success with nothing saved. One reading object
        /// and one location history collection are created per call and reused for every address
        /// and meter.
        /// </summary>
        private Welririx.Core.Result EstimateRoute(int p_iRouteKey, IUsageEstimationSetup p_objUsageEstimationSetup, IUsageEstimateHistory p_objUsageEstimateHistory)
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            IRoute l_objRoute = null;
            Boolean l_bIsHighMeter = false;

            l_objRoute = this.NewComponent(m_ROUTEMoniker, this.CurrentUser) as IRoute;
            if (l_objRoute != null)
            {
                l_objRoute.RouteKey = p_iRouteKey;
                l_enmResult = l_enmResult + l_objRoute.LoadByKey();

                if (l_enmResult.IsSuccess)
                {
                    // Meter lookups only start when the loaded route has at least one address.
                    if (l_objRoute.RouteAddresses.Count > 0)
                    {
                        Welririx.AssetManagement.Water.IMeterReading l_objMeterReading = this.NewComponent(m_METERREADINGMoniker, this.CurrentUser) as Welririx.AssetManagement.Water.IMeterReading;
                        if (l_objMeterReading != null)
                        {
                            Welririx.AssetManagement.ILocationHistoryCollection l_objLocationHistories = this.NewComponent(m_LOCATIONHISTORIESMoniker, this.CurrentUser) as Welririx.AssetManagement.ILocationHistoryCollection;
                            if (l_objLocationHistories != null)
                            {
                                foreach (IRouteAddresses l_objRouteAddresses in l_objRoute.RouteAddresses)
                                {
                                    l_enmResult = l_enmResult + l_objLocationHistories.GetMeters(p_objUsageEstimateHistory.UsageEstimateHistoryDateTime, l_objRouteAddresses.Address.AddressKey, l_objRouteAddresses.Position);

                                    if (l_enmResult.IsSuccess)
                                    {
                                        foreach (ILocationHistory l_objLocationHistory in l_objLocationHistories)
                                        {
                                            // The same IMeterReading instance is reused for every
                                            // meter and is reset after each one, so no field of a
                                            // previous meter carries into the next.
                                            l_objMeterReading.WaterMeter.AssetKey = l_objLocationHistory.Asset.AssetKey;

                                            Boolean l_bIsHighReadingMeter = false;
                                            l_objMeterReading.WaterMeter.Address.AddressKey = l_objRouteAddresses.Address.AddressKey;
                                            l_objMeterReading.WaterMeter.Position = l_objRouteAddresses.Position;
                                            // The reading takes its date from the history, so
                                            // every meter in the run is estimated for the same
                                            // date that OnClickEstimate checked.
                                            l_objMeterReading.ReadingDateTime = p_objUsageEstimateHistory.UsageEstimateHistoryDateTime;

                                            if (l_enmResult.IsSuccess)
                                            {
                                                double l_dReading = NullDefault.DoubleDefault;
                                                double l_dHighReading = NullDefault.DoubleDefault;
                                                string l_sException = NullDefault.StringDefault;
                                                string l_sHighException = NullDefault.StringDefault;
                                                // The first call, with false, estimates the primary
                                                // register into l_dReading and may flag the meter as
                                                // high, with a description in l_sException. The call
                                                // with true fills the high-register values.
                                                l_enmResult = l_enmResult + p_objUsageEstimationSetup.DefaultCycleRouteEstimation(false, l_objRouteAddresses.Address.AddressKey, l_objRouteAddresses.Position, l_objMeterReading, ref l_dReading, ref l_bIsHighMeter, ref l_sException);

                                                // The high register is estimated only for
                                                // dual-register meters, and only if the primary
                                                // estimate succeeded.
                                                if (l_enmResult.IsSuccess && l_objMeterReading.WaterMeter.UnitType.Configuration.Equals(MeterRegisterConfig.DualRegister))
                                                {
                                                    l_enmResult = l_enmResult + p_objUsageEstimationSetup.DefaultCycleRouteEstimation(true, l_objRouteAddresses.Address.AddressKey, l_objRouteAddresses.Position, l_objMeterReading, ref l_dHighReading, ref l_bIsHighReadingMeter, ref l_sHighException);
                                                }

                                                if (l_enmResult.IsSuccess)
                                                {
                                                    // A separate reading object is filled from the
                                                    // current one and then asked for the previous
                                                    // reading, so the lookup cannot overwrite the fields
                                                    // of the reading about to be saved.
                                                    Welririx.AssetManagement.Water.IMeterReading l_objPreviousMeterReading = this.NewComponent(m_METERREADINGMoniker, this.CurrentUser) as Welririx.AssetManagement.Water.IMeterReading;
                                                    if (l_objPreviousMeterReading != null)
                                                    {
                                                        l_enmResult = l_enmResult + l_objPreviousMeterReading.CopyFrom(l_objMeterReading);
                                                        if (l_enmResult.IsSuccess)
                                                        {
                                                            l_enmResult = l_enmResult + l_objPreviousMeterReading.GetPreviousReading(true);
                                                            if (l_enmResult.IsSuccess)
                                                            {
                                                                // The estimate is treated as usage on top of the
                                                                // previous reading. For example, a previous reading
                                                                // of 1200 and an estimate of 35 give Reading 1235,
                                                                // with Usage and BillableUsage of 35. The high
                                                                // register follows the same rule for dual-register
                                                                // meters.
                                                                l_objMeterReading.Reading = l_objPreviousMeterReading.Reading + l_dReading;
                                                                l_objMeterReading.Usage = l_dReading;
                                                                l_objMeterReading.BillableUsage = l_dReading;

                                                                if (l_objMeterReading.WaterMeter.UnitType.Configuration.Equals(MeterRegisterConfig.DualRegister))
                                                                {
                                                                    l_objMeterReading.HighReading = l_objPreviousMeterReading.HighReading + l_dHighReading;
                                                                    l_objMeterReading.HighUsage = l_dHighReading;
                                                                    l_objMeterReading.HighBillableUsage = l_dHighReading;
                                                                }
                                                                // The saved row is marked as both an estimate and a
                                                                // cycle reading.
                                                                l_objMeterReading.IsEstimate = true;
                                                                l_objMeterReading.IsCycle = true;

                                                                l_objMeterReading.WaterMeter.AssetType.AssetType = 42;
                                                                // A high flag on either register holds the reading
                                                                // back from billing, while the reading itself is
                                                                // still saved.
                                                                if (l_bIsHighMeter || l_bIsHighReadingMeter)
                                                                {
                                                                    l_objMeterReading.IsReadyToBill = false;
                                                                }
                                                                else
                                                                {
                                                                    l_objMeterReading.IsReadyToBill = true;
                                                                }

                                                                // The save has to succeed first, because the
                                                                // exception row below links to the ReadingKey it
                                                                // produces.
                                                                l_enmResult = l_enmResult + l_objMeterReading.AddOrUpdateUsage();
                                                                // A high reading that was saved gets an exception row
                                                                // linked to the saved reading key and this history, with
                                                                // the text of the primary register, or of the high
                                                                // register when only that was flagged.
                                                                if (l_enmResult.IsSuccess && (l_bIsHighMeter || l_bIsHighReadingMeter))
                                                                {
                                                                    Welririx.MeterManagement.Water.IUsageEstimateException l_objUsageEstimateException = this.NewComponent(m_USAGEESTIMATEEXCEPTIONMoniker, this.CurrentUser) as Welririx.MeterManagement.Water.IUsageEstimateException;
                                                                    if (l_objUsageEstimateException != null)
                                                                    {
                                                                        l_objUsageEstimateException.EstimatedReading.ReadingKey = l_objMeterReading.ReadingKey;
                                                                        l_objUsageEstimateException.ExceptionDescription = l_bIsHighMeter ? l_sException : l_sHighException;
                                                                        l_objUsageEstimateException.UsageEstimateHistory.UsageEstimateHistoryKey = p_objUsageEstimateHistory.UsageEstimateHistoryKey;

                                                                        //Add UsageEstimateException to DB
                                                                        l_enmResult = l_enmResult + l_objUsageEstimateException.AddUsageEstimateException();
                                                                    }
                                                                    else
                                                                    {
                                                                        l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "UsageEstimateException component is null in EstimateRoute().");
                                                                    }
                                                                }
                                                                else if (l_enmResult.IsSuccess)
                                                                {
                                                                    p_objUsageEstimateHistory.NumberOfEstimations += 1;
                                                                    l_enmResult = l_enmResult + p_objUsageEstimateHistory.UpdateUsageEstimateHistory();
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Meter Reading component is null in EstimateRoute().");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "Meter Reading component load failed in EstimateRoute().");
                                            }

                                            // A failure of this meter stays in the result, so the
                                            // route reports it and no later meter is estimated.
                                            l_enmResult = l_enmResult + l_objMeterReading.Clear();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Location History Collection component is null in EstimateRoute().");
                            }
                        }
                        else
                        {
                            l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "Meter Reading component is null in EstimateRoute().");
                        }
                    }
                }
                else
                {
                    l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "Route component load failed in EstimateRoute().");
                }
            }
            else
            {
                l_enmResult = l_enmResult + new Welririx.Core.Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Route component is null in EstimateRoute().");
            }

            return l_enmResult;

        }
        #endregion

        #region Result Codes and Enum

        /// <summary>
        /// These are the result codes the applet attaches to its error results, one per kind of
        /// failure: a null component, a failed load, a failed route estimate, or any other failure.
        /// </summary>
        public struct AppletResultCodes
        {
            public const long NULLComponent = 0;
            public const long FAILEDLoad = 1;
            public const long ESTIMATIONException = 2;
            public const long FAILEDGeneric = 3;
        }
        #endregion
    }
}
