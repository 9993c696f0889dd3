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
	///		Summary description for WaterUsageEstimateInfoviewerExceptionsTab.
	/// </summary>
	public class WaterUsageEstimateInfoviewerExceptionsTab : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupArea gaExceptionDetail;
		protected Welririx.UI.Web.Controls.Grid grdException;
		protected Welririx.UI.Web.Controls.GridColumn gcAssetKey, gcReadingKey, gcDescription;


		/// <summary>
		/// Nothing happens on load; the owning applet fills the tab.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent hooks Page_Load before base.OnInit runs the rest of the
		/// initialisation.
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
