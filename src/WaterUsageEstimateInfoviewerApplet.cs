/*
 * Shows one usage estimation history record in a 675 by 320 window with a history tab and an
 * exceptions tab. SetDefaultValues creates the UsageEstimateHistory component and registers it in
 * CompList. InitView then sets the component's key and opens the window, InitialLoad loads the
 * record by that key, and both tab renderers read the same component. Each tab render saves the
 * tab name in state, so the next and previous handlers can re-render the same tab after the base
 * class moves to another record. The exceptions tab turns the component's exception list into a
 * three-column table for a grid, and selecting a grid row opens a reading-management child applet.
 */
using System;
using System.Data ;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core ;
using Welririx.Core.Business ;
using Welririx.Core.BatchProcessing;
using Welririx.AssetManagement ;
using Welririx.UI.Web ;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls ;
using Welririx.AssetManagement.Water;

namespace Welririx.MeterManagement.Water
{
	/// <summary>
	/// Summary description for WaterUsageEstimateInfoviewerApplet.
	/// </summary>
	public class WaterUsageEstimateInfoviewerApplet : Welririx.UI.Web.InfoViewerApplet
	{

		#region constants needed to manage Moniker.

		/// <summary>
		/// ID under which the component is stored in CompList and passed to InitInfoViewer; every
		/// later lookup uses the same ID.
		/// </summary>
		private const string	m_USAGEESTIMATEHISTORY			= "UsageEstimateHistory" ;
		private const string	m_USAGEESTIMATEHISTORY_Moniker	= "Welririx.MeterManagement.Water.UsageEstimateHistory" ;
		private const string	m_USEREXCEPTION_Moniker			= "Welririx.Core.BatchProcessing.UserExceptionCollection" ;
		
		#endregion constants needed to manage Moniker.

		#region constants needed to manage JSP Page.

		private const string	m_USAGEESTIMATEHISTORY_Page	= "WaterUsageEstimateInfoviewerHistoryTab.ascx" ;
		private const string	m_USAGEESTIMATEEXCEPTION_Page	= "WaterUsageEstimateInfoviewerExceptionsTab.ascx" ;
		private const string m_USAGEESTIMATEINFOVIEWER_Page = "WaterUsageEstimateInfoviewer.aspx";

		#endregion constants needed to manage JSP Page.

		#region StateValue constant variable

		/// <summary>
		/// State key holding either "History" or "Exception";
		/// DisplaySelectedUsageEstimateHistoryInformation switches on it.
		/// </summary>
		private const string	m_SVCURRENTTAB	= "CurrentTab" ;
		private const string	m_sEXCEPTION = "Exception";
		private const string	m_sHISTORY   = "History" ;

		#endregion StateValue constant variable

		#region Result Codes

		/// <summary>
		/// NOTFOUNDControl is also used by WaterUsageEstimateLookupApplet when its navigation bar
		/// is missing.
		/// </summary>
		public struct AppletResultCodes
		{
			public const long	NULLComponent				= 1 ;
			public static long	NOTFOUNDControl				= 0 ;
			public const long	EXCEPTIONSystem				= 3 ;
			public const long	NOTFOUNDData				= 4 ;
			public static long	INVALIDUsageEstimateHistoryKey	= 2 ;
		}

		#endregion Result Codes

		#region the members used to operate the info viewer.

		//window width and height of screen.
		private const int		m_iHEIGHT	= 320;
		private const int		m_iWIDTH	= 675;

		//using control Id constants
		private const string m_TABPANE_ControlID		= "tpUsageEstimate" ;
		private const string m_EXCEPTIONSGRID_ControlID	= "grdException" ;
		private const string m_HISTORYTABPAGE_ControlID	= "tabEstimationHistory" ;
		private const string m_EXCEPTIONTABPAGE_ControlID	= "tabExceptions" ;
		
		#endregion the members used to operate the info viewer.

		#region Base member overriding

		/// <summary>
		/// Page Url.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/" + m_USAGEESTIMATEINFOVIEWER_Page;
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

			if (res.IsSuccess == true)
			{
				// If NewComponent returns null or an object that is not IUsageEstimateHistory,
				// nothing is registered, and InitView later reports NULLComponent.
				IUsageEstimateHistory	objUsageEstimateHistory	= NewComponent( m_USAGEESTIMATEHISTORY_Moniker, CurrentUser )	as IUsageEstimateHistory ;

				if (objUsageEstimateHistory != null)
				{
					this.CompList.Add( objUsageEstimateHistory, m_USAGEESTIMATEHISTORY ) ;
				}
			}

			return res ;
		}
		
		#endregion Base member overriding

		#region Clear StateValue

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(m_SVCURRENTTAB);
		}


		#endregion

		#region Public method for Applet call.

		/// <summary>
		/// Call the method when the applet is initialized.
		/// </summary>
		/// <param name="p_iUsageEstimateHistoryKey"></param>
		/// <returns></returns>
		public Welririx.Core.Result InitView( int  p_iUsageEstimateHistoryKey )
		{
			Welririx.Core.Result		res					= Result.Success ;	

			// The info viewer is set up first; the component is looked up only if that setup
			// succeeded.
			res += this.InitInfoViewer( p_iUsageEstimateHistoryKey, m_USAGEESTIMATEHISTORY ) ;

			if( res.IsSuccess )
			{
				IUsageEstimateHistory	objUsageEstimateHistory	= CompList.GetByID( m_USAGEESTIMATEHISTORY ) as IUsageEstimateHistory ;
				
				if( objUsageEstimateHistory != null )
				{
					// Only keys greater than 1 open the window; for example, key 5 proceeds, while
					// key 1, 0 or a negative key adds INVALIDUsageEstimateHistoryKey and opens
					// nothing.
					if (p_iUsageEstimateHistoryKey > 1)
					{
						if( res.IsSuccess )
						{
							// The key is set before the window opens, because InitialLoad calls
							// LoadByKey on this same component.
							objUsageEstimateHistory.UsageEstimateHistoryKey = p_iUsageEstimateHistoryKey ;
							res += this.OpenWindow( this.PageUrl, m_iWIDTH,m_iHEIGHT);
						}
					}
					else
					{
						res += new Result(this, AppletResultCodes.INVALIDUsageEstimateHistoryKey, ResultSeverity.Error, "Not a valid UsageEstimateHistoryKey in InitView().") ;
					}			
				}
				else
				{
					res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "UsageEstimateHistory component is null in InitView().");
				}
			}			

			return res;
		}

		protected override Result InitialLoad() 
		{
			Result res = Result.Success;

			res += base.InitialLoad();

			if ( res.IsSuccess )
			{
				IUsageEstimateHistory usageEstimateHistory = CompList.GetByID ( m_USAGEESTIMATEHISTORY ) as IUsageEstimateHistory;

				if ( usageEstimateHistory != null )
				{
					// LoadByKey loads the record for the key that InitView assigned.
					res += usageEstimateHistory.LoadByKey();
				}
				else
				{
					res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "UsageEstimateHistory is null in InitialLoad().");
				}
			}

			return res;
		}

		/// <summary>
		/// Calls the base navigation only for a non-null key and otherwise adds an error. Because
		/// res.IsSuccess is tested before Equals, the key is compared with
		/// NullDefault.StringDefault only when the first step succeeded.
		/// </summary>
		public override Result InfoNextButtonClicked( object p_objUsageEstimateHistoryKey, bool p_bWindowClosed )
		{
			Result res = Result.Success;

			// Is the UsageEstimateHistoryKey valid?
			if ( p_objUsageEstimateHistoryKey != null )
			{
				res += base.InfoNextButtonClicked( p_objUsageEstimateHistoryKey, p_bWindowClosed );
			}
			else
			{
				res += new Result(this, AppletResultCodes.INVALIDUsageEstimateHistoryKey, ResultSeverity.Error, "Not a valid p_objUsageEstimateHistoryKey in InfoNextButtonClicked()."); 
			}

			// The UsageEstimateHistoryKey is valid.
			if ( res.IsSuccess && !p_objUsageEstimateHistoryKey.Equals(NullDefault.StringDefault) )
			{
				if ( res.IsSuccess )
				{
					// Re-renders whichever tab was last saved in state, now for the record the
					// base class moved to.
					res +=DisplaySelectedUsageEstimateHistoryInformation();
				}
				// PerformToWindow is set whenever the key differs from the string default, even if
				// the tab render added an error.
				this.PerformToWindow = true;
			}		

			return res;
		}

		/// <summary>
		/// Mirrors InfoNextButtonClicked for moving back: it runs the base step for a non-null key,
		/// then re-renders the saved tab.
		/// </summary>
		public override Result InfoPreviousButtonClicked( object p_objUsageEstimateHistoryKey, bool p_bWindowClosed )
		{
			Result res = Result.Success;

			// Is the UsageEstimateHistoryKey valid?
			if ( p_objUsageEstimateHistoryKey != null )
			{
				res += base.InfoPreviousButtonClicked( p_objUsageEstimateHistoryKey, p_bWindowClosed );
			}
			else
			{
				res += new Result(this, AppletResultCodes.INVALIDUsageEstimateHistoryKey, ResultSeverity.Error, "Not a valid UsageEstimateHistoryKey in InfoPreviousButtonClicked()."); 
			}

			// The UsageEstimateHistoryKey is valid.
			if ( res.IsSuccess && !p_objUsageEstimateHistoryKey.Equals(NullDefault.StringDefault) )
			{

				if ( res.IsSuccess )
				{
					res +=DisplaySelectedUsageEstimateHistoryInformation();
				}
				this.PerformToWindow = true;
			}		

			return res;
		}

		/// <summary>
		/// A null key array renders nothing and returns success; an empty array still renders,
		/// using the default pane and tab IDs.
		/// </summary>
		public Result OnClickHistoryTab( params object[] p_objKeys )
		{
			Result res = Result.Success;

			if ( p_objKeys != null )
			{
				res += this.RenderHistoryTab( p_objKeys );
			}

			return res;
		}

		public Result OnClickExceptionTab( params object[] p_objKeys )
		{
			Result res = Result.Success;

			if ( p_objKeys != null )
			{
				res += this.RenderExceptionTab( p_objKeys );
			}

			return res;
		}

		/// <summary>
		/// The "History" tab name is saved first, so that later record navigation returns to this
		/// tab. When a key is passed, VContext.SourceID and the first key name the target; with no
		/// key, as when called from DisplaySelectedUsageEstimateHistoryInformation, the fixed pane
		/// and tab IDs are used.
		/// </summary>
		private Result RenderHistoryTab( params object[] p_objKeys )
		{
			Result res = Result.Success;

			this.SaveStateValue( m_SVCURRENTTAB, m_sHISTORY );

			if ( p_objKeys.Length > 0 )
			{
				res += base.FillTab( VContext.SourceID, Converter.CastToString(p_objKeys[0]), this.PagePath + "/" + m_USAGEESTIMATEHISTORY_Page );			
			}
			else
			{
				res += base.FillTab( m_TABPANE_ControlID, m_HISTORYTABPAGE_ControlID, this.PagePath + "/" + m_USAGEESTIMATEHISTORY_Page );
			}

			return res;
		}

		private Result RenderExceptionTab( params object[] p_objKeys )
		{
			Result res = Result.Success;

			// The "Exception" tab name is saved before filling, so navigation re-renders this tab
			// even if the grid step fails.
			this.SaveStateValue( m_SVCURRENTTAB, m_sEXCEPTION );

			if ( p_objKeys.Length > 0 )
			{
				res += base.FillTab( VContext.SourceID, Converter.CastToString(p_objKeys[0]), this.PagePath + "/" + m_USAGEESTIMATEEXCEPTION_Page );			
			}
			else
			{
				res += base.FillTab( m_TABPANE_ControlID, m_EXCEPTIONTABPAGE_ControlID, this.PagePath + "/" + m_USAGEESTIMATEEXCEPTION_Page );
			}

			if ( res.IsSuccess )
			{

				IUsageEstimateHistory objUsageEstimateHistory = CompList.GetByID( m_USAGEESTIMATEHISTORY ) as IUsageEstimateHistory;
				if( objUsageEstimateHistory != null )
				{
					// The column names match the grid columns gcAssetKey, gcReadingKey and
					// gcDescription declared in the exceptions tab control.
					DataTable dtData = new DataTable();
					try
					{
						dtData.Columns.Add( new DataColumn("gcAssetKey",typeof(int)) );
						dtData.Columns.Add( new DataColumn("gcReadingKey",typeof(int)) );
						dtData.Columns.Add( new DataColumn("gcDescription",typeof(string)) );
				
						// Each exception becomes one row of asset key, reading key and
						// description; any exception raised while reading these properties is
						// caught below.
						foreach ( IUsageEstimateException ue in objUsageEstimateHistory.UsageEstimateException_History )
						{
							dtData.Rows.Add(  new object[] {
												ue.EstimatedReading.WaterMeter.Asset.AssetKey,
												ue.EstimatedReading.ReadingKey,
												ue.ExceptionDescription} ) ;
						}
					}
					catch (Exception e)
					{
						// The exception text becomes an error result, and the grid is then left
						// unbound.
						res += new Result(this, AppletResultCodes.EXCEPTIONSystem, ResultSeverity.Error, e.ToString());
					}
					if ( res.IsSuccess )
					{
						res += BindGrid( m_EXCEPTIONSGRID_ControlID, dtData );
					}
				}
				else
				{
					// NOTFOUNDData is reported when the component is missing from CompList, so no
					// grid data is built.
					res += new Result(this, AppletResultCodes.NOTFOUNDData, ResultSeverity.Error, "Error loading exceptions in RenderExceptionTab().");
				}
			}			

			return res;

		}

		public Result OnClickReading( params object[] p_objGrid )
		{
			Result res = Result.Success;

			if ( p_objGrid != null && p_objGrid.Length > 0 )
			{
				// Only the first selected row is used: cell 0 is the asset key and cell 1 is the
				// reading key, in the same order as the table built in RenderExceptionTab. Both
				// are passed to the reading applet.
				GridState gsResult = GetControlValueContaining(m_EXCEPTIONSGRID_ControlID) as GridState;
				if ( gsResult!= null && gsResult.SelectedRows.Count > 0  )
				{
					res = res + CallChildApplet("Welririx.AssetManagement.ManageWMTRReadingApplet", null, new object[] { Converter.CastToInt(gsResult.SelectedRows[0].Cells[0].Value), Converter.CastToInt(gsResult.SelectedRows[0].Cells[1].Value) });
				}
			}

			return res;
		}

		private Result BindGrid( string p_sGridName, DataTable p_dtData )
		{
			Welririx.Core.Result	res	= Welririx.Core.Result.Success ;

			// Reports NOTFOUNDControl when no Grid with this ID is found; otherwise the table is
			// handed to AddData.
			Grid grd = this.FindControl(p_sGridName) as Grid;
			if (grd != null)
			{
				res += grd.AddData(p_dtData);
			}
			else
			{
				res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Grid control not found in BindGrid().");
			}

			return res;
		}

		/// <summary>
		/// Does nothing and returns success.
		/// </summary>
		public Result DummyTabFill( params object[] p_objKeys )
		{
			Result res = Result.Success;
			
			// Blank as designed

			return res;
		}

		private Result DisplaySelectedUsageEstimateHistoryInformation()
		{
			Result res = Result.Success;

			// If no tab name is stored in state, this default value reaches the default case and
			// nothing is rendered.
			string strInformation = NullDefault.StringDefault;

			this.GetStringStateValue( m_SVCURRENTTAB, ref strInformation );
			switch( strInformation )
			{
				case m_sHISTORY:
					res += RenderHistoryTab();
					break;
				case m_sEXCEPTION:
					res += RenderExceptionTab();
					break;
				default:
					break;
			}

			return res;
		}

		/// <summary>
		/// Leaves the ref argument unchanged when the state value is null, so the caller's default
		/// stays in place.
		/// </summary>
		private void GetStringStateValue( string p_strStateObject, ref string p_strStateValue )
		{
			object strValue = this.GetStateValue( p_strStateObject );
			if ( strValue != null )
			{
				p_strStateValue = Converter.CastToString( strValue );
			}
		}		
		
		#endregion Public method for Applet call.
	}
}
