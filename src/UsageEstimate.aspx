<%@ Page Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:GroupArea id="gaUsageEstimate" runat="server" GroupingText="Cycle/Route">
  <wx:EditBox id="ebCycle" runat="server" DataField="UsageEstimateHistory.Cycle.Code" />
  <wx:EditBox id="ebRouteKey" runat="server" DataField="UsageEstimateHistory.Route.RouteKey" />
  <wx:EditBox id="ebEstimationDate" runat="server" DataField="UsageEstimateHistory.UsageEstimateHistoryDateTime" />
</wx:GroupArea>
<wx:NavigationBar id="nbUsageEstimate" runat="server">
  <wx:Button id="btnEstimate" runat="server" Text="Estimate" ClickMethod="OnClickEstimate" />
</wx:NavigationBar>
