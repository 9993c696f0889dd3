// Stand-in for the platform's web controls and page commands. The controls are real
// System.Web.UI.WebControls types with the properties that the views name.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] p_objArgs);
}

namespace Welririx.UI
{
    /// <summary>What raised an applet's current event.</summary>
    public class ViewContext
    {
        public string SourceID { get; set; }
    }
}

namespace Welririx.UI.Web.Controls
{
    /// <summary>A control showing a component value named "Alias.Property.Path".</summary>
    public interface IBoundControl
    {
        string DataField { get; set; }
    }

    /// <summary>A control whose click raises the applet method named by ClickMethod.</summary>
    public interface IClickable
    {
        string ClickMethod { get; set; }
    }

    public class Label : System.Web.UI.WebControls.Label, IBoundControl
    {
        public string DataField { get; set; }
    }

    public class EditBox : TextBox, IBoundControl, IClickable
    {
        public string DataField { get; set; }
        public string ClickMethod { get; set; }
        /// <summary>Search criteria: the common ID filtered on, and its data type (Integer, Date or text).</summary>
        public string CommonID { get; set; }
        public string DataType { get; set; }
    }

    public class Button : System.Web.UI.WebControls.Button, IClickable
    {
        public string ClickMethod { get; set; }
        public bool ValidatesPageControls { get; set; }
    }

    public class GroupArea : Panel { }

    public class SearchGridLayout : Panel { }

    public class NavigationBar : Panel { }

    public class TabPane : Panel
    {
        public string ActiveTab { get; set; }
    }

    public class TabPage : Panel, IClickable
    {
        public string ClickMethod { get; set; }
    }

    public class GridColumn : WebControl
    {
        /// <summary>The cell's name in a search grid; other grids name cells by the column ID.</summary>
        public string CommonID { get; set; }

        public string CellName { get { return CommonID ?? ID; } }
    }

    public class Grid : WebControl, IClickable
    {
        public string ClickMethod { get; set; }
        /// <summary>For a search results grid: the table searched and its key column.</summary>
        public string Table { get; set; }
        public string KeyColumn { get; set; }
        public GridState State { get; private set; } = new GridState();

        public IEnumerable<GridColumn> Columns { get { return Controls.OfType<GridColumn>(); } }

        /// <summary>Replaces the rows with the table's, one cell per grid column.</summary>
        public Result AddData(DataTable p_dtData)
        {
            State = new GridState();
            foreach (DataRow l_objRow in p_dtData.Rows)
            {
                GridState.GridRow l_objGridRow = new GridState.GridRow();
                l_objGridRow.Key = KeyColumn != null && p_dtData.Columns.Contains(KeyColumn) ? l_objRow[KeyColumn] : null;
                foreach (GridColumn l_objColumn in Columns)
                {
                    l_objGridRow.Cells.Add(new GridState.GridCell { Name = l_objColumn.CellName, Value = p_dtData.Columns.Contains(l_objColumn.CellName) ? l_objRow[l_objColumn.CellName] : null });
                }
                State.Rows.Add(l_objGridRow);
            }
            return Result.Success;
        }
    }

    public class GridState
    {
        public List<GridRow> Rows { get; } = new List<GridRow>();
        public List<GridRow> SelectedRows { get; } = new List<GridRow>();

        public object SelectedKey { get { return SelectedRows.Count > 0 ? SelectedRows[0].Key : null; } }

        public class GridRow
        {
            public object Key { get; set; }
            public GridCells Cells { get; } = new GridCells();
        }

        public class GridCell
        {
            public string Name { get; set; }
            public object Value { get; set; }
        }

        public class GridCells : List<GridCell>
        {
            public GridCell this[string p_sName] { get { return Find(c => c.Name == p_sName); } }
        }
    }

    /// <summary>A command an applet issues to its page; the host applies and prints it.</summary>
    public abstract class Command
    {
        private readonly object[] m_objArgs;

        protected Command(params object[] p_objArgs)
        {
            m_objArgs = p_objArgs;
        }

        public abstract Result Apply(VisualApplet p_objApplet);

        public override string ToString()
        {
            return GetType().Name + " " + string.Join(" ", m_objArgs.Select(Converter.CastToString));
        }

        protected static Result Missing(string p_sControlID)
        {
            return Result.Error("Control " + p_sControlID + " not found.");
        }
    }

    public class CmdSetInternalButtonDisabled : Command
    {
        private readonly string m_sNavBarID, m_sButtonID;
        private readonly bool m_bDisabled;

        public CmdSetInternalButtonDisabled(string p_sNavBarID, string p_sButtonID, bool p_bDisabled) : base(p_sNavBarID, p_sButtonID, p_bDisabled)
        {
            m_sNavBarID = p_sNavBarID;
            m_sButtonID = p_sButtonID;
            m_bDisabled = p_bDisabled;
        }

        public override Result Apply(VisualApplet p_objApplet)
        {
            NavigationBar l_objBar = p_objApplet.FindControl(m_sNavBarID) as NavigationBar;
            WebControl l_objButton = l_objBar == null ? null : l_objBar.FindControl(m_sButtonID) as WebControl;
            if (l_objButton == null)
            {
                return Missing(m_sButtonID);
            }
            l_objButton.Enabled = !m_bDisabled;
            return Result.Success;
        }
    }

    public class CmdSetValidationMsg : Command
    {
        private readonly string m_sControlID, m_sMessage;

        public CmdSetValidationMsg(string p_sControlID, string p_sMessage) : base(p_sControlID, p_sMessage)
        {
            m_sControlID = p_sControlID;
            m_sMessage = p_sMessage;
        }

        public override Result Apply(VisualApplet p_objApplet)
        {
            WebControl l_objControl = p_objApplet.FindControl(m_sControlID) as WebControl;
            if (l_objControl == null)
            {
                return Missing(m_sControlID);
            }
            l_objControl.Attributes["ValidationMsg"] = m_sMessage;
            return Result.Success;
        }
    }

    public class CmdSetFocus : Command
    {
        private readonly string m_sControlID;

        public CmdSetFocus(string p_sControlID) : base(p_sControlID)
        {
            m_sControlID = p_sControlID;
        }

        public override Result Apply(VisualApplet p_objApplet)
        {
            if (p_objApplet.FindControl(m_sControlID) == null)
            {
                return Missing(m_sControlID);
            }
            p_objApplet.Host.TopView(p_objApplet).FocusID = m_sControlID;
            return Result.Success;
        }
    }

    /// <summary>Shows a message box; OpenMessageBox issues it.</summary>
    public class CmdShowMessageBox : Command
    {
        public enum MessageBoxType { OK }

        private readonly View m_objBox;

        public CmdShowMessageBox(View p_objBox, MessageBoxType p_enmType) : base(p_objBox.Title, p_enmType)
        {
            m_objBox = p_objBox;
        }

        public override Result Apply(VisualApplet p_objApplet)
        {
            p_objApplet.Host.Push(m_objBox);
            return Result.Success;
        }
    }
}
