/*
 * Shows a search popup of usage estimate history records, optionally limited to one history key.
 * InitView stores a key above NullDefault.IntDefault in state, sets the title and opens the view
 * through the base search applet. InitialLoad then runs PerformInitialSearch, which reads the
 * stored key back to build an equality filter on UsageEstimateHistoryKey, or runs the unfiltered
 * base search when no key was stored. CleanUpStateSettings clears the key so that a later opening
 * does not reuse it.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI;
using Welririx.UI.Web.Events;
using Welririx.Search;
using Welririx.AssetManagement;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;

namespace Welririx.MeterManagement.Water
{
    public class WaterUsageEstimateHistoryPopupApplet : SearchApplet
    {
        #region Constants

        private const string m_ProductFamily = "MeterManagement.Water";
        private const string m_SVUsageEstimateHistoryKey = "UsageEstimateHistoryKey";

        //Page templates
        private const string m_USAGEESTIMATEHISTORYPOPUP_SEARCHPage = "WaterUsageEstimateHistoryPopup.ascx";
        
        #endregion
        #region Set page url

        protected override string PageUrl
        {
            get
            {
                return this.PagePath + "/" + m_USAGEESTIMATEHISTORYPOPUP_SEARCHPage;
            }

        }

        #endregion

        #region Set default values

        /// <summary>
        /// Adds nothing of its own; the base defaults decide the initial state.
        /// </summary>
        protected override Welririx.Core.Result SetDefaultValues()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;

            l_enmResult = l_enmResult + base.SetDefaultValues();

            return l_enmResult;
        }

        #endregion

        #region Reset StateSettings

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            //Reset State Values
            this.ClearStateValue(m_SVUsageEstimateHistoryKey);

        }
        #endregion

        #region Initial Load

        /// <summary>
        /// The initial search runs only after the base load has succeeded.
        /// </summary>
        protected override Welririx.Core.Result InitialLoad()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            l_enmResult = l_enmResult + base.InitialLoad();
            if (l_enmResult.IsSuccess)
            {
                l_enmResult = l_enmResult + PerformInitialSearch();
            }
            return l_enmResult;
        }

        #endregion

        #region Init View

        /// <summary>
        /// A key at or below NullDefault.IntDefault is not stored, so the popup falls back to the
        /// unfiltered base search.
        /// </summary>
        public Welririx.Core.Result InitView(int p_iUsageEstimateHistoryKey)
        {

            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            //Save search detail
            if (p_iUsageEstimateHistoryKey > NullDefault.IntDefault)
                this.SaveStateValue(m_SVUsageEstimateHistoryKey, p_iUsageEstimateHistoryKey);

            DefaultTitle = "Estimation History";
            l_enmResult = l_enmResult + base.InitView(true, false, this.PageUrl);
            return l_enmResult;
        }

        #endregion

        #region Search

        public Welririx.Core.Result PerformInitialSearch()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;

            // The stored value comes back as an object and is converted to int with
            // Converter.CastToInt for the equality filter.
            object l_objUsageEstimateHistoryKey = this.GetStateValue(m_SVUsageEstimateHistoryKey);
            if (l_objUsageEstimateHistoryKey != null)
            {
                DBOperativeCollection l_objSearchParm = new DBOperativeCollection();
                l_objSearchParm.Add(new IDOperativeByCommonID(WaterUsageEstimateHistoryPopupApplet.m_ProductFamily, "UsageEstimateHistory.UsageEstimateHistoryKey", ComparisonOperator.Equal,
                                Converter.CastToInt(l_objUsageEstimateHistoryKey)));
                l_enmResult = l_enmResult + base.PerformSearch(l_objSearchParm, true);
            }
            else
            {
                l_enmResult = l_enmResult + base.PerformSearch();
            }

            return l_enmResult;
        }
        #endregion

    }
}
