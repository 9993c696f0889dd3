/*
 * WaterMeterBillingRouteIdPopupApplet is a search popup over routes that can open already filtered
 * to one route ID. InitView saves the ID in state, InitialLoad runs PerformInitialSearch, which
 * reads that state value, and CleanUpStateSettings removes it. InitView therefore has to run
 * before the initial load for the filter to take effect.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;

namespace Welririx.MeterManagement.Water
{
    /// <summary>
    /// Search popup that lists routes. When it is given a route ID, it opens already filtered to
    /// that route.
    /// </summary>
    public class WaterMeterBillingRouteIdPopupApplet : SearchApplet
    {
        #region Constants

        /// <summary>
        /// This product family is passed with the common ID "Route.RouteId" to build the search
        /// filter.
        /// </summary>
        private const string m_ProductFamily = "MeterManagement.Water";
        /// <summary>
        /// This is the state key under which InitView keeps the route ID until the search reads it.
        /// </summary>
        private const string m_SVRouteId = "RouteId";

        //Page templates
        private const string m_ROUTEIDPOPUP_SEARCHPage = "WaterMeterBillingRouteIdPopup.ascx";

        #endregion

        #region Set page url

        protected override string PageUrl
        {
            // The page template is resolved under the applet's PagePath.
            get { return this.PagePath + "/" + m_ROUTEIDPOPUP_SEARCHPage; }
        }

        #endregion

        #region Reset StateSettings

        protected override void CleanUpStateSettings()
        {
            // Clearing the saved route ID stops a later opening from reusing the previous filter.
            base.CleanUpStateSettings();
            this.ClearStateValue(m_SVRouteId);
        }

        #endregion

        #region Initial Load

        protected override Welririx.Core.Result InitialLoad()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            // The initial search runs only if the base load succeeded.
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
        /// Only a route ID that is not blank is stored; otherwise the initial search lists every route.
        /// </summary>
        public Welririx.Core.Result InitView(string p_sRouteId)
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;
            // Equals is called on the argument, so p_sRouteId must not be null. A blank ID saves
            // nothing, and any ID saved earlier is left as it was.
            if (!p_sRouteId.Equals(NullDefault.StringDefault))
                this.SaveStateValue(m_SVRouteId, p_sRouteId);

            DefaultTitle = "Routes";
            l_enmResult = l_enmResult + base.InitView(true, false, this.PageUrl);
            return l_enmResult;
        }

        #endregion

        #region Search

        public Welririx.Core.Result PerformInitialSearch()
        {
            Welririx.Core.Result l_enmResult = Welririx.Core.Result.Success;

            // A null state value means no route ID was saved, so the search is not filtered.
            object l_objRouteId = this.GetStateValue(m_SVRouteId);
            if (l_objRouteId != null)
            {
                DBOperativeCollection l_objSearchParm = new DBOperativeCollection();
                // The saved value is converted to a string and matched by equality. For example,
                // InitView("R12") leads to a search for Route.RouteId equal to "R12".
                l_objSearchParm.Add(new IDOperativeByCommonID(m_ProductFamily, "Route.RouteId", ComparisonOperator.Equal, Converter.CastToString(l_objRouteId)));
                l_enmResult = l_enmResult + base.PerformSearch(l_objSearchParm, true);
            }
            else
            {
                // Without a saved ID, the base search runs with no criteria.
                l_enmResult = l_enmResult + base.PerformSearch();
            }

            return l_enmResult;
        }

        #endregion
    }
}
