<%@ Page Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:GroupArea id="gaConfirmation" runat="server" GroupingText="Estimation completed">
  <wx:Label id="lblUsageEstimationKey" runat="server" />
  <wx:Button id="btnEstimationHistory" runat="server" Text="Details" ClickMethod="OnClickEstimationHistoryInfoviewer" />
</wx:GroupArea>
