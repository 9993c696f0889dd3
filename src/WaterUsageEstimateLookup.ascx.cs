namespace Welririx.MeterManagement.Water
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web.Controls;
	using Welririx.Core;

	/// <summary>
	///		Summary description for WaterUsageEstimateLookup.
	/// </summary>
	public class WaterUsageEstimateLookup : System.Web.UI.UserControl
	{
		/// <summary>
		/// Search layout with the lookup criteria on top and the results grid below.
		/// </summary>
		protected Welririx.UI.Web.Controls.SearchGridLayout sglContainer;
		protected Welririx.UI.Web.Controls.GroupArea gaLookup;
		/// <summary>
		/// These IDs are the ones the lookup applet looks up by name (ebRoute, ebCycle,
		/// ebEstimationHistory), so renaming them breaks the popups.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebRoute, ebCycle, ebEstimationHistory, ebEstimationDate;

		protected Welririx.UI.Web.Controls.GroupArea gaUsageEstimateResults;
		/// <summary>
		/// The results grid here is named gcUsageEstimateResults even though it is a Grid rather
		/// than a column.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid gcUsageEstimateResults;
		protected Welririx.UI.Web.Controls.GridColumn gcUsageEstimateHistoryKey, gcNumberOfEstimations;
		protected Welririx.UI.Web.Controls.GridColumn gcCycle, gcEstimationDate, gcRoute;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent runs before base.OnInit so that Page_Load is attached.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
