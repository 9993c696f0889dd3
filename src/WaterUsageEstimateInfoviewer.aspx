<%@ Page Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:TabPane id="tpUsageEstimate" runat="server">
  <wx:TabPage id="tabEstimationHistory" runat="server" GroupingText="Estimation History" ClickMethod="OnClickHistoryTab" />
  <wx:TabPage id="tabExceptions" runat="server" GroupingText="Exceptions" ClickMethod="OnClickExceptionTab" />
</wx:TabPane>
