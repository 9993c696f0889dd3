namespace Welririx.MeterManagement.Water
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.Core;

	/// <summary>
	///		Summary description for WaterUsageEstimateInfoviewerHistoryTab.
	/// </summary>
	public class WaterUsageEstimateInfoviewerHistoryTab : System.Web.UI.UserControl
	{
		/// <summary>
		/// Fields for the run's header values shown on the history tab; the names must match the
		/// control IDs in the markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupArea gaEstimationHistory;
		protected Welririx.UI.Web.Controls.EditBox ebEstimationHistory, ebEstimationDate;
		protected Welririx.UI.Web.Controls.EditBox ebEstimationRuleGroup, ebCycle, ebRoute, ebNoOfEstimations;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The designer wiring has to run before base.OnInit, so the Load handler is attached in
		/// time.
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
