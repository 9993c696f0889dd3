// Stand-in for the platform's applet base classes: what an applet asks of its web page, carried
// out by the WebHost that created it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    /// <summary>An open window or message box, owned by one applet.</summary>
    public class View
    {
        public VisualApplet Owner { get; set; }
        public Control Root { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string FocusID { get; set; }
        /// <summary>For a message box: called on close, with Args.</summary>
        public EventDelegate OnClose { get; set; }
        public object Args { get; set; }

        public bool IsMessageBox { get { return Url == null; } }
    }

    public class AppletPage
    {
        private readonly VisualApplet m_objApplet;

        internal AppletPage(VisualApplet p_objApplet)
        {
            m_objApplet = p_objApplet;
        }

        public Result AddCommand(Command p_objCommand)
        {
            m_objApplet.Host.Out.WriteLine("command: " + p_objCommand);
            return p_objCommand.Apply(m_objApplet);
        }
    }

    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_objState = new Dictionary<string, object>();

        protected VisualApplet()
        {
            Page = new AppletPage(this);
        }

        public WebHost Host { get; internal set; }
        internal EventDelegate OnClose { get; set; }
        /// <summary>What the caller's EventDelegate gets when this applet's last view closes.</summary>
        protected internal object[] ReturnValues { get; set; } = new object[0];

        public ComponentList CompList { get; } = new ComponentList();
        public ViewContext VContext { get; } = new ViewContext();
        public AppletPage Page { get; private set; }
        protected string CurrentUser { get { return Environment.UserName; } }
        protected string PagePath { get { return "~"; } }
        protected abstract string PageUrl { get; }

        protected internal virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        protected internal virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected internal virtual void CleanUpStateSettings()
        {
            m_objState.Clear();
        }

        /// <summary>Controls the platform adds to each window of this applet.</summary>
        protected internal virtual Control[] ViewControls()
        {
            return new Control[0];
        }

        protected object NewComponent(string p_sMoniker, string p_sUser)
        {
            Type l_objType = WebHost.FindType(p_sMoniker);
            return l_objType == null ? null : Activator.CreateInstance(l_objType);
        }

        protected void SaveStateValue(string p_sKey, object p_objValue)
        {
            m_objState[p_sKey] = p_objValue;
        }

        protected object GetStateValue(string p_sKey)
        {
            object l_objValue;
            return m_objState.TryGetValue(p_sKey, out l_objValue) ? l_objValue : null;
        }

        protected void ClearStateValue(string p_sKey)
        {
            m_objState.Remove(p_sKey);
        }

        /// <summary>The control with this ID in this applet's views, topmost first.</summary>
        public Control FindControl(string p_sID)
        {
            return Host.ControlsOf(this).FirstOrDefault(c => c.ID == p_sID);
        }

        protected object GetControlValueContaining(string p_sID)
        {
            Control l_objControl = FindControl(p_sID);
            if (l_objControl is Grid)
            {
                return ((Grid)l_objControl).State;
            }
            return l_objControl is ITextControl ? ((ITextControl)l_objControl).Text : null;
        }

        protected Result SetControlValueContaining(string p_sID, object p_objValue)
        {
            return SetControlValue(p_sID, p_objValue);
        }

        protected Result SetControlValue(string p_sID, object p_objValue)
        {
            ITextControl l_objControl = FindControl(p_sID) as ITextControl;
            if (l_objControl == null)
            {
                return Result.Error("Control " + p_sID + " not found.");
            }
            l_objControl.Text = Converter.CastToString(p_objValue);
            return Result.Success;
        }

        internal Result OpenView(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle)
        {
            return Host.OpenView(this, p_sUrl, p_iWidth + "x" + p_iHeight, p_sTitle);
        }

        protected Result OpenModalWindow(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle)
        {
            return OpenView(p_sUrl, p_iWidth, p_iHeight, p_sTitle);
        }

        protected Result OpenWindow(string p_sUrl, int p_iWidth, int p_iHeight)
        {
            return OpenView(p_sUrl, p_iWidth, p_iHeight, GetType().Name);
        }

        protected Result OpenMessageBox(string p_sMessage, CmdShowMessageBox.MessageBoxType p_enmType, string p_sTitle, string p_sFocusID, EventDelegate p_objOnClose, object p_objArgs)
        {
            View l_objBox = new View { Owner = this, Title = p_sTitle, Root = new Label { ID = "lblMessage", Text = p_sMessage }, OnClose = p_objOnClose, Args = p_objArgs, FocusID = p_sFocusID };
            return Page.AddCommand(new CmdShowMessageBox(l_objBox, p_enmType));
        }

        protected Result CloseModalView()
        {
            return Host.Close(this);
        }

        protected Result CallChildApplet(string p_sMoniker, EventDelegate p_objOnClose, params object[] p_objArgs)
        {
            return Host.Open(p_sMoniker, p_objArgs, p_objOnClose);
        }
    }

    /// <summary>
    /// A window showing one component, moved to another key by its next and previous buttons,
    /// whose click argument is the key to move to.
    /// </summary>
    public abstract class InfoViewerApplet : VisualApplet
    {
        private string m_sAlias;

        /// <summary>Set by an applet to have the host redraw the window's bound controls.</summary>
        public bool PerformToWindow { get; set; }

        protected Result InitInfoViewer(int p_iKey, string p_sAlias)
        {
            m_sAlias = p_sAlias;
            return Result.Success;
        }

        public virtual Result InfoNextButtonClicked(object p_objKey, bool p_bWindowClosed)
        {
            return MoveTo(p_objKey);
        }

        public virtual Result InfoPreviousButtonClicked(object p_objKey, bool p_bWindowClosed)
        {
            return MoveTo(p_objKey);
        }

        /// <summary>Puts the key on the component (its property alias + "Key") and reloads it.</summary>
        private Result MoveTo(object p_objKey)
        {
            object l_objComponent = CompList.GetByID(m_sAlias);
            PropertyInfo l_objKey = l_objComponent == null ? null : l_objComponent.GetType().GetProperty(m_sAlias + "Key");
            if (l_objKey == null)
            {
                return Result.Error("No key on " + m_sAlias + ".");
            }
            l_objKey.SetValue(l_objComponent, Converter.CastToInt(p_objKey), null);
            return InitialLoad();
        }

        protected internal override Control[] ViewControls()
        {
            return new Control[]
            {
                new Button { ID = "btnInfoPrevious", Text = "Previous", ClickMethod = "InfoPreviousButtonClicked" },
                new Button { ID = "btnInfoNext", Text = "Next", ClickMethod = "InfoNextButtonClicked" }
            };
        }

        /// <summary>Loads the view at p_sUrl into the tab page of the tab pane, and fills it.</summary>
        protected Result FillTab(string p_sTabPaneID, string p_sTabPageID, string p_sUrl)
        {
            TabPane l_objPane = FindControl(p_sTabPaneID) as TabPane;
            TabPage l_objPage = l_objPane == null ? null : WebHost.Find(l_objPane, p_sTabPageID) as TabPage;
            if (l_objPage == null)
            {
                return Result.Error("Tab " + p_sTabPaneID + "/" + p_sTabPageID + " not found.");
            }
            l_objPage.Controls.Clear();
            l_objPage.Controls.Add(WebHost.Load(p_sUrl));
            l_objPane.ActiveTab = p_sTabPageID;
            Host.Out.WriteLine("tab filled: " + p_sTabPageID + " (" + p_sUrl + ")");
            return Host.Fill(this, l_objPage);
        }
    }
}
