// Stand-in for the web server: creates applets from their monikers, loads their views from the
// markup files, binds and raises the controls, and keeps the open windows. The console in Host/
// and the tests both drive the applets through it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
    public class WebHost : IDisposable
    {
        /// <summary>
        /// Only double-quoted attributes are read here, while ASP.NET markup also accepts
        /// single-quoted ones.
        /// </summary>
        private static readonly Regex m_objTag = new Regex(@"<(/?)(\w+):(\w+)((?:\s+[\w-]+=""[^""]*"")*)\s*(/?)>");
        private static readonly Regex m_objAttribute = new Regex(@"([\w-]+)=""([^""]*)""");
        private static readonly Regex m_objDirective = new Regex(@"<%@\s*(\w+)((?:\s+\w+=""[^""]*"")*)\s*%>");

        public List<View> Views { get; } = new List<View>();
        public TextWriter Out { get; private set; }

        /// <summary>Opens the data file; Dispose writes it back.</summary>
        public WebHost(string p_sDataFile, TextWriter p_objOut)
        {
            Out = p_objOut;
            Database.Open(p_sDataFile);
            foreach (string l_sFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Welririx*.dll"))
            {
                Assembly.LoadFrom(l_sFile);
            }
        }

        public void Dispose()
        {
            Database.Save();
        }

        #region applets and views

        public static Type FindType(string p_sName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p_sName)).FirstOrDefault(t => t != null);
        }

        /// <summary>Creates the applet, sets its defaults and calls the InitView that fits the arguments.</summary>
        public Result Open(string p_sMoniker, object[] p_objArgs, EventDelegate p_objOnClose = null)
        {
            Type l_objType = FindType(p_sMoniker);
            if (l_objType == null || !typeof(VisualApplet).IsAssignableFrom(l_objType))
            {
                return Result.Error("No applet " + p_sMoniker + ".");
            }
            VisualApplet l_objApplet = (VisualApplet)Activator.CreateInstance(l_objType);
            l_objApplet.Host = this;
            l_objApplet.OnClose = p_objOnClose;
            Result l_objResult = l_objApplet.SetDefaultValues();
            MethodInfo l_objInitView = l_objType.GetMethods().FirstOrDefault(m => m.Name == "InitView" && m.GetParameters().Length == p_objArgs.Length);
            if (l_objInitView == null)
            {
                return l_objResult + Result.Error("No InitView of " + p_objArgs.Length + " arguments on " + p_sMoniker + ".");
            }
            return l_objResult + Invoke(l_objApplet, l_objInitView, p_objArgs);
        }

        internal Result OpenView(VisualApplet p_objApplet, string p_sUrl, string p_sSize, string p_sTitle)
        {
            Control l_objRoot = Load(p_sUrl);
            foreach (Control l_objControl in p_objApplet.ViewControls())
            {
                l_objRoot.Controls.Add(l_objControl);
            }
            Push(new View { Owner = p_objApplet, Root = l_objRoot, Title = p_sTitle, Url = p_sUrl }, " " + p_sSize);
            return Fill(p_objApplet, l_objRoot) + p_objApplet.InitialLoad();
        }

        internal void Push(View p_objView, string p_sSize = "")
        {
            Views.Add(p_objView);
            Out.WriteLine(p_objView.IsMessageBox ? "message box: " + p_objView.Title + ": " + ((ITextControl)p_objView.Root).Text : "window opened: " + p_objView.Title + " (" + p_objView.Url + ")" + p_sSize);
        }

        public IEnumerable<View> ViewsOf(VisualApplet p_objApplet)
        {
            return Views.Where(v => v.Owner == p_objApplet).Reverse();
        }

        /// <summary>Every control in the applet's views, topmost view first.</summary>
        public IEnumerable<Control> ControlsOf(VisualApplet p_objApplet)
        {
            return ViewsOf(p_objApplet).SelectMany(v => All(v.Root));
        }

        public View TopView(VisualApplet p_objApplet)
        {
            return ViewsOf(p_objApplet).FirstOrDefault();
        }

        /// <summary>Closes the applet's top view; after its last, the caller's delegate gets its return values.</summary>
        internal Result Close(VisualApplet p_objApplet)
        {
            View l_objView = TopView(p_objApplet);
            if (l_objView == null)
            {
                return Result.Error(p_objApplet.GetType().Name + " has no open view.");
            }
            Views.Remove(l_objView);
            Out.WriteLine("closed: " + l_objView.Title + (l_objView.IsMessageBox ? "" : " (" + l_objView.Url + ")"));
            if (TopView(p_objApplet) != null)
            {
                return Result.Success;
            }
            p_objApplet.CleanUpStateSettings();
            return p_objApplet.OnClose == null ? Result.Success : p_objApplet.OnClose(p_objApplet.ReturnValues);
        }

        #endregion

        #region markup

        /// <summary>
        /// Builds a view from its markup: the Inherits class or a plain container, one control per
        /// server tag with its attributes as properties, each assigned to the code-behind field of
        /// its ID; then Init and Load are raised as ASP.NET does.
        /// </summary>
        public static Control Load(string p_sUrl)
        {
            string l_sMarkup = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p_sUrl.TrimStart('~', '/')));
            Control l_objRoot = new UserControl();
            Dictionary<string, string> l_objPrefixes = new Dictionary<string, string>();
            foreach (Match l_objMatch in m_objDirective.Matches(l_sMarkup))
            {
                Dictionary<string, string> l_objAttributes = Attributes(l_objMatch.Groups[2].Value);
                if (l_objMatch.Groups[1].Value == "Register")
                {
                    l_objPrefixes[l_objAttributes["TagPrefix"]] = l_objAttributes["Namespace"];
                }
                else if (l_objAttributes.ContainsKey("Inherits"))
                {
                    l_objRoot = (Control)Activator.CreateInstance(FindType(l_objAttributes["Inherits"]));
                }
            }
            Stack<Control> l_objOpen = new Stack<Control>();
            l_objOpen.Push(l_objRoot);
            // Only tags become controls here, and the text between them is dropped, whereas
            // ASP.NET adds that text as LiteralControl children.
            foreach (Match l_objMatch in m_objTag.Matches(l_sMarkup))
            {
                if (l_objMatch.Groups[1].Value == "/")
                {
                    l_objOpen.Pop();
                    continue;
                }
                Control l_objControl = (Control)Activator.CreateInstance(FindType(l_objPrefixes[l_objMatch.Groups[2].Value] + "." + l_objMatch.Groups[3].Value));
                // Every prefixed tag becomes a control here, with or without runat="server",
                // whereas ASP.NET makes server controls only of tags that carry it.
                foreach (KeyValuePair<string, string> l_objAttribute in Attributes(l_objMatch.Groups[4].Value).Where(a => a.Key != "runat"))
                {
                    PropertyInfo l_objProperty = l_objControl.GetType().GetProperty(l_objAttribute.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    l_objProperty.SetValue(l_objControl, ConvertTo(l_objAttribute.Value, l_objProperty.PropertyType), null);
                }
                l_objOpen.Peek().Controls.Add(l_objControl);
                FieldInfo l_objField = l_objRoot.GetType().GetField(l_objControl.ID ?? "", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (l_objField != null && l_objField.FieldType.IsInstanceOfType(l_objControl))
                {
                    l_objField.SetValue(l_objRoot, l_objControl);
                }
                if (l_objMatch.Groups[5].Value != "/")
                {
                    l_objOpen.Push(l_objControl);
                }
            }
            Raise(l_objRoot, "OnInit", true);
            Raise(l_objRoot, "OnLoad", false);
            return l_objRoot;
        }

        private static Dictionary<string, string> Attributes(string p_sText)
        {
            return m_objAttribute.Matches(p_sText).Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        }

        /// <summary>Init runs children first, Load parent first.</summary>
        private static void Raise(Control p_objControl, string p_sMethod, bool p_bChildrenFirst)
        {
            MethodInfo l_objMethod = typeof(Control).GetMethod(p_sMethod, BindingFlags.NonPublic | BindingFlags.Instance);
            if (!p_bChildrenFirst)
            {
                l_objMethod.Invoke(p_objControl, new object[] { EventArgs.Empty });
            }
            foreach (Control l_objChild in p_objControl.Controls.Cast<Control>().ToList())
            {
                Raise(l_objChild, p_sMethod, p_bChildrenFirst);
            }
            if (p_bChildrenFirst)
            {
                l_objMethod.Invoke(p_objControl, new object[] { EventArgs.Empty });
            }
        }

        public static IEnumerable<Control> All(Control p_objRoot)
        {
            return new[] { p_objRoot }.Concat(p_objRoot.Controls.Cast<Control>().SelectMany(All));
        }

        public static Control Find(Control p_objRoot, string p_sID)
        {
            return All(p_objRoot).FirstOrDefault(c => c.ID == p_sID);
        }

        #endregion

        #region binding

        public static object ConvertTo(object p_objValue, Type p_objType)
        {
            if (p_objType.IsInstanceOfType(p_objValue))
            {
                return p_objValue;
            }
            try
            {
                return TypeDescriptor.GetConverter(p_objType).ConvertFromInvariantString(Converter.CastToString(p_objValue));
            }
            catch (Exception)
            {
                return p_objType == typeof(string) ? NullDefault.StringDefault : p_objType.IsValueType ? Activator.CreateInstance(p_objType) : null;
            }
        }

        /// <summary>The type a criteria box's DataType names.</summary>
        public static Type TypeOf(string p_sDataType)
        {
            return p_sDataType == "Integer" ? typeof(int) : p_sDataType == "Date" ? typeof(DateTime) : typeof(string);
        }

        /// <summary>Follows "Alias.Property.Path" from the applet's CompList to the last property's owner.</summary>
        private static object Owner(VisualApplet p_objApplet, string p_sPath, out PropertyInfo p_objProperty)
        {
            string[] l_sParts = p_sPath.Split('.');
            object l_objOwner = p_objApplet.CompList.GetByID(l_sParts[0]);
            p_objProperty = null;
            for (int l_iPart = 1; l_iPart < l_sParts.Length && l_objOwner != null; l_iPart++)
            {
                if (p_objProperty != null)
                {
                    l_objOwner = p_objProperty.GetValue(l_objOwner, null);
                }
                p_objProperty = l_objOwner == null ? null : l_objOwner.GetType().GetProperty(l_sParts[l_iPart]);
            }
            return p_objProperty == null ? null : l_objOwner;
        }

        internal Result Fill(VisualApplet p_objApplet, Control p_objRoot)
        {
            Result l_objResult = Result.Success;
            foreach (IBoundControl l_objControl in All(p_objRoot).OfType<IBoundControl>().Where(c => c.DataField != null))
            {
                PropertyInfo l_objProperty;
                object l_objOwner = Owner(p_objApplet, l_objControl.DataField, out l_objProperty);
                if (l_objOwner == null)
                {
                    l_objResult += Result.Error("Cannot bind " + l_objControl.DataField + ".");
                    continue;
                }
                object l_objValue = l_objProperty.GetValue(l_objOwner, null);
                ((ITextControl)l_objControl).Text = l_objValue is DateTime ? ((DateTime)l_objValue).ToString("yyyy-MM-dd") : Converter.CastToString(l_objValue);
            }
            return l_objResult;
        }

        /// <summary>Writes the applet's bound edit boxes back into its components.</summary>
        private void WriteBack(VisualApplet p_objApplet)
        {
            foreach (EditBox l_objBox in ControlsOf(p_objApplet).OfType<EditBox>().Where(c => c.DataField != null))
            {
                PropertyInfo l_objProperty;
                object l_objOwner = Owner(p_objApplet, l_objBox.DataField, out l_objProperty);
                if (l_objOwner != null && l_objProperty.CanWrite)
                {
                    l_objProperty.SetValue(l_objOwner, ConvertTo(l_objBox.Text, l_objProperty.PropertyType), null);
                }
            }
        }

        /// <summary>Sets a validation message on each criteria box whose text is not of its data type.</summary>
        private bool Validate(VisualApplet p_objApplet)
        {
            bool l_bValid = true;
            foreach (EditBox l_objBox in ControlsOf(p_objApplet).OfType<EditBox>().Where(c => c.DataType != null))
            {
                l_objBox.Attributes.Remove("ValidationMsg");
                Type l_objType = TypeOf(l_objBox.DataType);
                if (l_objBox.Text.Length > 0 && !TypeDescriptor.GetConverter(l_objType).IsValid(l_objBox.Text))
                {
                    p_objApplet.Page.AddCommand(new CmdSetValidationMsg(l_objBox.ID, "Enter a valid " + l_objType.Name + "."));
                    l_bValid = false;
                }
            }
            return l_bValid;
        }

        private static Result Invoke(object p_objTarget, MethodInfo p_objMethod, object[] p_objArgs)
        {
            ParameterInfo[] l_objParameters = p_objMethod.GetParameters();
            object[] l_objValues = l_objParameters.Length == 1 && l_objParameters[0].IsDefined(typeof(ParamArrayAttribute), false)
                ? new object[] { p_objArgs }
                : l_objParameters.Select((p, i) => i < p_objArgs.Length ? ConvertTo(p_objArgs[i], p.ParameterType) : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
            try
            {
                return (Result)p_objMethod.Invoke(p_objTarget, l_objValues);
            }
            catch (TargetInvocationException e)
            {
                return Result.Error(e.InnerException.ToString());
            }
        }

        #endregion

        #region console commands

        private Control FindInViews(string p_sID, out View p_objView)
        {
            p_objView = Enumerable.Reverse(Views).FirstOrDefault(v => Find(v.Root, p_sID) != null);
            return p_objView == null ? null : Find(p_objView.Root, p_sID);
        }

        public Result Set(string p_sID, string p_sValue)
        {
            View l_objView;
            ITextControl l_objControl = FindInViews(p_sID, out l_objView) as ITextControl;
            if (l_objControl == null)
            {
                return Result.Error("No text control " + p_sID + ".");
            }
            l_objControl.Text = p_sValue;
            return Result.Success;
        }

        public Result Select(string p_sGridID, int p_iRow)
        {
            View l_objView;
            Grid l_objGrid = FindInViews(p_sGridID, out l_objView) as Grid;
            if (l_objGrid == null || p_iRow < 0 || p_iRow >= l_objGrid.State.Rows.Count)
            {
                return Result.Error("No row " + p_iRow + " in " + p_sGridID + ".");
            }
            l_objGrid.State.SelectedRows.Clear();
            l_objGrid.State.SelectedRows.Add(l_objGrid.State.Rows[p_iRow]);
            return Result.Success;
        }

        /// <summary>
        /// Raises the applet method the control names: a grid passes its GridState, a tab page its
        /// own ID with its tab pane as the source, anything else the given arguments.
        /// </summary>
        public Result Click(string p_sID, params string[] p_sArgs)
        {
            View l_objView;
            Control l_objControl = FindInViews(p_sID, out l_objView);
            IClickable l_objClickable = l_objControl as IClickable;
            if (l_objClickable == null || l_objClickable.ClickMethod == null)
            {
                return Result.Error("Nothing to click at " + p_sID + ".");
            }
            if (!((WebControl)l_objControl).Enabled || !l_objControl.Visible)
            {
                return Result.Error(p_sID + " is disabled or hidden.");
            }
            VisualApplet l_objApplet = l_objView.Owner;
            WriteBack(l_objApplet);
            if (l_objControl is Controls.Button && ((Controls.Button)l_objControl).ValidatesPageControls && !Validate(l_objApplet))
            {
                return Result.Success;
            }
            object[] l_objArgs = l_objControl is Grid ? new object[] { ((Grid)l_objControl).State } : l_objControl is TabPage ? new object[] { p_sID } : p_sArgs;
            l_objApplet.VContext.SourceID = l_objControl is TabPage ? l_objControl.Parent.ID : p_sID;
            MethodInfo l_objMethod = l_objApplet.GetType().GetMethods().FirstOrDefault(m => m.Name == l_objClickable.ClickMethod);
            Result l_objResult = Invoke(l_objApplet, l_objMethod, l_objArgs);
            InfoViewerApplet l_objViewer = l_objApplet as InfoViewerApplet;
            if (l_objViewer != null && l_objViewer.PerformToWindow && TopView(l_objViewer) != null)
            {
                l_objViewer.PerformToWindow = false;
                l_objResult += Fill(l_objViewer, TopView(l_objViewer).Root);
            }
            return l_objResult;
        }

        /// <summary>Closes the top view: a message box through its delegate, where it has one.</summary>
        public Result Close()
        {
            if (Views.Count == 0)
            {
                return Result.Error("No open view.");
            }
            View l_objTop = Views[Views.Count - 1];
            return l_objTop.OnClose != null ? l_objTop.OnClose(l_objTop.Args) : Close(l_objTop.Owner);
        }

        /// <summary>The top view's controls with their values, and each grid's rows.</summary>
        public string Show()
        {
            if (Views.Count == 0)
            {
                return "no open view";
            }
            View l_objTop = Views[Views.Count - 1];
            StringBuilder l_objText = new StringBuilder(l_objTop.Title + " (" + (l_objTop.Url ?? "message box") + ")" + (string.IsNullOrEmpty(l_objTop.FocusID) ? "" : " focus: " + l_objTop.FocusID) + "\n");
            if (l_objTop.IsMessageBox)
            {
                l_objText.Append("  " + ((ITextControl)l_objTop.Root).Text + "\n");
            }
            Describe(l_objTop.Root, "  ", l_objText);
            return l_objText.ToString();
        }

        private static void Describe(Control p_objControl, string p_sIndent, StringBuilder p_objText)
        {
            foreach (Control l_objControl in p_objControl.Controls)
            {
                if (l_objControl.ID == null || l_objControl is GridColumn)
                {
                    Describe(l_objControl, p_sIndent, p_objText);
                    continue;
                }
                WebControl l_objWeb = l_objControl as WebControl;
                p_objText.Append(p_sIndent + l_objControl.GetType().Name + " " + l_objControl.ID);
                if (l_objControl is ITextControl)
                {
                    p_objText.Append(" = \"" + ((ITextControl)l_objControl).Text + "\"");
                }
                p_objText.Append((l_objControl.Visible ? "" : " [hidden]") + (l_objWeb == null || l_objWeb.Enabled ? "" : " [disabled]"));
                if (l_objWeb != null && l_objWeb.Attributes["ValidationMsg"] != null)
                {
                    p_objText.Append(" [" + l_objWeb.Attributes["ValidationMsg"] + "]");
                }
                if (l_objControl is TabPane && ((TabPane)l_objControl).ActiveTab != null)
                {
                    p_objText.Append(" showing " + ((TabPane)l_objControl).ActiveTab);
                }
                p_objText.Append("\n");
                Grid l_objGrid = l_objControl as Grid;
                if (l_objGrid != null)
                {
                    p_objText.Append(p_sIndent + "  | " + string.Join(" | ", l_objGrid.Columns.Select(c => c.CellName)) + "\n");
                    foreach (GridState.GridRow l_objRow in l_objGrid.State.Rows)
                    {
                        p_objText.Append(p_sIndent + (l_objGrid.State.SelectedRows.Contains(l_objRow) ? "* | " : "  | ") + string.Join(" | ", l_objRow.Cells.Select(c => c.Value is DateTime ? ((DateTime)c.Value).ToString("yyyy-MM-dd") : Converter.CastToString(c.Value))) + "\n");
                    }
                }
                Describe(l_objControl, p_sIndent + "  ", p_objText);
            }
        }

        #endregion
    }
}
