// Stand-in for the platform's search applet: a criteria and results view with the default
// navigation bar (Search, Select, Print).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    public abstract class SearchApplet : VisualApplet
    {
        private const string m_NAVBAR = "SearchDefaultNavBar";
        private const string m_PRODUCTFAMILY = "Search";
        private bool m_bSearchOnLoad;

        public string DefaultTitle { get; set; } = "Search";

        public virtual Result InitView()
        {
            return InitView(false, PageUrl);
        }

        protected Result InitView(bool p_bPopup, string p_sUrl)
        {
            return InitView(p_bPopup, false, p_sUrl);
        }

        /// <summary>Opens the search view, modal when it is a popup.</summary>
        protected Result InitView(bool p_bPopup, bool p_bSearchOnLoad, string p_sUrl)
        {
            m_bSearchOnLoad = p_bSearchOnLoad;
            return p_bPopup ? OpenModalWindow(p_sUrl, 600, 400, DefaultTitle) : OpenView(p_sUrl, 800, 600, DefaultTitle);
        }

        protected internal override Result InitialLoad()
        {
            return m_bSearchOnLoad ? PerformSearch() : Result.Success;
        }

        protected internal override Control[] ViewControls()
        {
            NavigationBar l_objBar = new NavigationBar { ID = m_NAVBAR };
            l_objBar.Controls.Add(new Button { ID = m_NAVBAR + "_SearchSearchButton", Text = "Search", ClickMethod = "OnClickSearch" });
            l_objBar.Controls.Add(new Button { ID = m_NAVBAR + "_SearchSelectButton", Text = "Select", ClickMethod = "OnClickSelect" });
            l_objBar.Controls.Add(new Button { ID = m_NAVBAR + "_SearchPrintButton", Text = "Print" });
            return new Control[] { l_objBar };
        }

        protected Result SetViewTabTitle(string p_sTitle)
        {
            Host.TopView(this).Title = p_sTitle;
            Host.Out.WriteLine("tab title: " + p_sTitle);
            return Result.Success;
        }

        private Grid ResultsGrid
        {
            get { return Host.ControlsOf(this).OfType<Grid>().FirstOrDefault(g => g.Table != null); }
        }

        /// <summary>Searches with the non-blank criteria boxes.</summary>
        public Result PerformSearch()
        {
            return PerformSearch(new DBOperativeCollection(), false);
        }

        /// <summary>Searches with the given operatives, and the criteria boxes too unless p_bGivenOnly.</summary>
        public Result PerformSearch(DBOperativeCollection p_objOperatives, bool p_bGivenOnly)
        {
            Grid l_objGrid = ResultsGrid;
            if (l_objGrid == null)
            {
                return Result.Error("No results grid.");
            }
            List<IDOperativeByCommonID> l_objOperatives = new List<IDOperativeByCommonID>(p_objOperatives);
            if (!p_bGivenOnly)
            {
                l_objOperatives.AddRange(Host.ControlsOf(this).OfType<EditBox>().Where(b => b.CommonID != null && b.Text.Length > 0)
                    .Select(b => new IDOperativeByCommonID(m_PRODUCTFAMILY, b.CommonID, ComparisonOperator.Equal, WebHost.ConvertTo(b.Text, WebHost.TypeOf(b.DataType)))));
            }
            DataTable l_dtResults = new DataTable();
            List<string> l_sColumns = l_objGrid.Columns.Select(c => c.CellName).Concat(new[] { l_objGrid.KeyColumn }).ToList();
            foreach (string l_sColumn in l_sColumns.Distinct())
            {
                l_dtResults.Columns.Add(l_sColumn, typeof(object));
            }
            foreach (DataRow l_objRow in Database.Rows(l_objGrid.Table).Where(r => l_objOperatives.All(o => o.Matches(r))))
            {
                DataRow l_objResult = l_dtResults.NewRow();
                foreach (DataColumn l_objColumn in l_dtResults.Columns)
                {
                    string l_sName = l_objColumn.ColumnName.Substring(l_objColumn.ColumnName.IndexOf('.') + 1);
                    l_objResult[l_objColumn] = l_objRow.Table.Columns.Contains(l_sName) ? l_objRow[l_sName] : DBNull.Value;
                }
                l_dtResults.Rows.Add(l_objResult);
            }
            return l_objGrid.AddData(l_dtResults);
        }

        public Result OnClickSearch()
        {
            return PerformSearch();
        }

        /// <summary>Closes the popup, returning the results' GridState to the caller.</summary>
        public Result OnClickSelect()
        {
            Grid l_objGrid = ResultsGrid;
            ReturnValues = new object[] { l_objGrid == null ? null : l_objGrid.State };
            return CloseModalView();
        }
    }
}
