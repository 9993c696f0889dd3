/*
 * Shows a confirmation dialog for one usage estimation history record and lets the user open that
 * record in the info viewer. InitView saves the record key in applet state and opens the
 * confirmation page in a 540 by 250 modal window. When the page loads, InitialLoad copies that
 * saved key into a label. OnClickEstimationHistoryInfoviewer reads the same state value and passes
 * it to the info-viewer child applet. InitView must therefore run first, and CleanUpStateSettings
 * removes the key together with the base state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.AssetManagement ;
using Welririx.UI.Web ;
using Welririx.UI.Web.Controls ;
using Welririx.Core ;

namespace Welririx.MeterManagement.Water
{
	/// <summary>
	/// Summary description for WaterUsageEstimateConfirmationApplet.
	/// </summary>
	public class WaterUsageEstimateConfirmationApplet : Welririx.UI.Web.VisualApplet
	{
		#region constants needed to manage Moniker.

		/// <summary>
		/// Moniker of the child applet that OnClickEstimationHistoryInfoviewer opens with the
		/// stored key.
		/// </summary>
		private const	string	m_INFOVIEWERAPPLET_Moniker		= "Welririx.MeterManagement.Water.WaterUsageEstimateInfoviewerApplet" ;

		#endregion constants needed to manage Moniker.

		#region constants needed to manage JSP Page.

		/// <summary>
		/// State key for the record key: InitView writes it, InitialLoad and
		/// OnClickEstimationHistoryInfoviewer read it, and CleanUpStateSettings clears it.
		/// </summary>
		private const	string	m_SVEstimationHistoryId			= "EstimationHistoryId";
		private const	string	m_LBLUSAGEESTIMATIONID_ControlId = "lblUsageEstimationKey";

		private const	string	m_USAGEESTIMATIONCONFIRMATION_Page	= "WaterUsageEstimateConfirmation.aspx" ;



		#endregion constants needed to manage JSP Page.

		#region Result Codes

		public struct AppletResultCodes
		{
			/// <summary>
			/// Reported by InitialLoad when the key label cannot be found on the page.
			/// </summary>
			public const long NOTFOUNDControl				= 0 ;
		}

		#endregion Result Codes

		#region the members used to operate the info viewer.

		//window width and height of screen.
		private const int		m_iHEIGHT	= 250;
		private const int		m_iWIDTH	= 540;	
		#endregion the members used to operate the info viewer.

		#region Base member overriding

		/// <summary>
		/// Page Url.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				// Builds the URL from PagePath; for example, a PagePath of "/Water" gives
				// "/Water/WaterUsageEstimateConfirmation.aspx".
				return PagePath + "/" + m_USAGEESTIMATIONCONFIRMATION_Page;
			}
		}

		/// <summary>
		/// Set default values.
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result	res	= Result.Success ;

			res += base.SetDefaultValues() ;

			return res ;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(m_SVEstimationHistoryId);
		}


		#endregion Base member overriding

		protected override Result InitialLoad()
		{
			Result  res = Result.Success ;
			res += base.InitialLoad();

			
			Welririx.UI.Web.Controls.Label lbl = FindControl(m_LBLUSAGEESTIMATIONID_ControlId) as Welririx.UI.Web.Controls.Label;
			if ( lbl != null )
			{
				lbl.Text=Converter.CastToString( this.GetStateValue(m_SVEstimationHistoryId) );
			}
			else
			{
				// A missing label is added to the result as an error, but the base load result is
				// still returned with it.
				res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "lblEstimationKey not found in InitialLoad().");
			}

			return res ;
		}


		#region Public method for the Applet call

		public Result InitView( int p_iUsageEstimationHistoryKey)
		{
			Welririx.Core.Result	res = Welririx.Core.Result.Success;

			// The key is saved before the window opens, so that the page's InitialLoad can display
			// it.
			base.SaveStateValue( m_SVEstimationHistoryId, p_iUsageEstimationHistoryKey );

			//Open the modal window (with the defined width and height)
			res+= base.OpenModalWindow( PageUrl, m_iWIDTH,m_iHEIGHT, "Cycle/Route Estimation Confirmation" );

			return res ;
		}

		public Result OnClickEstimationHistoryInfoviewer()
		{
			Result  res = Result.Success ;

			// The stored key is converted to an int for the child applet; the null delegate means
			// no handler runs when the info viewer closes.
			res += base.CallChildApplet( m_INFOVIEWERAPPLET_Moniker, null, Converter.ConvertToInt32(this.GetStateValue(m_SVEstimationHistoryId)) );

			return res ;
		}
		#endregion Public method for the Applet call
	}
}
