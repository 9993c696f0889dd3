/*
 * Lookup applet for usage estimation history records, built on the base search applet and the
 * WaterUsageEstimateLookup.ascx page. InitView passes the page URL to the base search view.
 * InitialLoad sets the tab title and adjusts the navigation bar buttons. Two popup pairs fill the
 * search boxes. The estimation history popup opens with the current box value, and its close
 * handler writes back the selected grid key and moves focus to the box. The route popup opens with
 * the route text, and its close handler writes the selected row's Route.RouteId into the control
 * that raised the event.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core ;
using Welririx.Core.Business ;
using Welririx.Search ;

using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.MeterManagement.Water
{
	/// <summary>
	/// Summary description for WaterUsageEstimateLookupApplet.
	/// </summary>
	public class WaterUsageEstimateLookupApplet : Welririx.Search.SearchApplet
	{
		#region Constants needed to manage Moniker

		/// <summary>
		/// Child applet opened by OnClickEstimationHistoryPopup; it answers through
		/// OnCloseEstimationHistoryPopup.
		/// </summary>
		private const	string	m_ESTIMATIONHISTORY_SEARCHApplet	= "Welririx.MeterManagement.Water.WaterUsageEstimateHistoryPopupApplet" ;
		private const	string	m_ROUTE_SEARCHApplet			= "Welririx.MeterManagement.Water.WaterMeterBillingRouteIdPopupApplet" ;
		private const	string	sPRODUCTFAMILY						= "MeterManagement.Water";
		#endregion Constants needed to manage Moniker

		#region Constants needed to manage JSP page

		private const	string	m_UsageEstimateHistory_LOOKUPPage		= "WaterUsageEstimateLookup.ascx" ;

		#endregion Constants needed to manage JSP page

		#region control ID.

		/// <summary>
		/// ID of the navigation bar whose buttons SetNavBarButtonsOnLoad adjusts.
		/// </summary>
		private const	string	m_DEFAULT_NAVIGATION_BAR		= "SearchDefaultNavBar";
		private const	string	m_ebRoute						= "ebRoute";
		private const	string	m_ebCycle						= "ebCycle";
		private const	string	m_ebEstimationHistory			= "ebEstimationHistory";
		
		#endregion control ID.

		#region Result Codes

		public struct ResultCodesApplet
		{
			public const long CONTROLNotFound = 0 ;
		}
		#endregion ResultCodes

		#region Base member overriding

		/// <summary>
		/// Page url.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/" + m_UsageEstimateHistory_LOOKUPPage;
			}
		}

		#endregion Base member overriding

		#region Public method for Applet call
		public override Welririx.Core.Result InitView()
		{
			Welririx.Core.Result res = Welririx.Core.Result.Success;

			res += base.InitView( false, PageUrl );

			return res;
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			res += base.InitialLoad();

			if ( res.IsSuccess )
			{
				// The title is set only if the base load succeeded, and the buttons are adjusted
				// only if both earlier steps succeeded.
				res += SetViewTabTitle("Lookup Usage Estimation History");
			}

			if ( res.IsSuccess )
			{
				res += SetNavBarButtonsOnLoad();
			}

			return res;
		}

		public Result OnClickEstimationHistoryPopup()
		{
			Result res = Result.Success;

			// A null control value adds CONTROLNotFound and opens no popup.
			object objControlValue = GetControlValueContaining( m_ebEstimationHistory );
			if (objControlValue != null)
			{
				// The box value is converted to an int and sent to the popup; the delegate makes
				// OnCloseEstimationHistoryPopup run when the popup closes.
				res += CallChildApplet( m_ESTIMATIONHISTORY_SEARCHApplet, new EventDelegate(OnCloseEstimationHistoryPopup), new object[] {Converter.CastToInt(objControlValue)});
			}
			else
			{
				res += new Result(this, ResultCodesApplet.CONTROLNotFound, ResultSeverity.Error, "Unable to find control in OnClickEstimationHistoryPopup().");
			}

			return res;
		}

		public Result OnCloseEstimationHistoryPopup( params object[] p_objUsageEstimateHistory )
		{
			Result res = Result.Success;

			if ( p_objUsageEstimateHistory != null && p_objUsageEstimateHistory.Length > 0)
			{
				// The first argument must be a GridState with at least one selected row; any other
				// input leaves the box unchanged.
				GridState gsSelectedGrid = p_objUsageEstimateHistory[0] as GridState;
				if( gsSelectedGrid != null && gsSelectedGrid.SelectedRows.Count > 0 )
				{
					// The selected key is written into the box, and a focus command is then queued
					// for the same box.
					res += SetControlValueContaining( m_ebEstimationHistory, gsSelectedGrid.SelectedKey );
					res += Page.AddCommand(new CmdSetFocus( m_ebEstimationHistory ) );
				}
			}

			return res;
		}

		public Result OnClickRoutePopup()
		{
			Result res = Result.Success;

			// The current route text is sent as a string, whatever the box holds.
			string strRoute = Converter.CastToString( GetControlValueContaining( m_ebRoute ) );
			res += CallChildApplet( m_ROUTE_SEARCHApplet, new EventDelegate(OnCloseRoutePopup), new object[] {strRoute});

			return res;
		}

		public Result OnCloseRoutePopup( params object[] p_objRoute )
		{
			Result res = Result.Success;

			// The first argument must be a GridState; anything else is ignored.
			if ( p_objRoute != null && p_objRoute.Length > NullDefault.IntDefault && p_objRoute[0] is GridState )
			{
				GridState gsResult = p_objRoute[0] as GridState;
				if ( gsResult != null && gsResult.SelectedRows.Count > 0 )
				{
					GridState.GridRow row = gsResult.SelectedRows[0];
					// The route is read by the column name "Route.RouteId" from the first selected
					// row.
					string strRouteId = Converter.CastToString( row.Cells["Route.RouteId"].Value );
					// using source id here since we know its a label. note we can have the source be different as well but won't bother when using single container .
					res += SetControlValue( this.VContext.SourceID, strRouteId );
				}
			}

			return res;
		}

		private Result SetNavBarButtonsOnLoad()
		{
			Result res = Result.Success;

			NavigationBar navBar = FindControl( m_DEFAULT_NAVIGATION_BAR ) as NavigationBar;
			if ( navBar != null )
			{
				// Buttons are matched by the end of their ID, so a prefix on the ID still matches.
				foreach (Welririx.UI.Web.Controls.Button btnToolbarButton in navBar.Controls)
				{
					if ( btnToolbarButton.ID.EndsWith( "SearchSelectButton" ) || btnToolbarButton.ID.EndsWith( "SearchPrintButton" ) )
					{
						// The Select and Print buttons are hidden on this lookup.
						btnToolbarButton.Visible = false;
					}

				    if ( btnToolbarButton.ID.EndsWith( "SearchSearchButton" ) )
				    {
					    // The Search button is set to validate the page's controls.
					    btnToolbarButton.ValidatesPageControls = true;
				    }
				}
			}
			else
			{
				// Reuses the info viewer's NOTFOUNDControl code, which has the same value (0) as
				// ResultCodesApplet.CONTROLNotFound.
				res += new Result(this, WaterUsageEstimateInfoviewerApplet.AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Navigation Bar not found in SetNavBarButtonsOnLoad().");
			}

			return res;
		}

		#endregion  Public method for Applet call
	}
}
