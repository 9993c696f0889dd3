<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:Grid id="grdUsageEstimateHistory" runat="server" Table="UsageEstimateHistory" KeyColumn="UsageEstimateHistoryKey">
  <wx:GridColumn id="gcUsageEstimateHistoryKey" runat="server" CommonID="UsageEstimateHistory.UsageEstimateHistoryKey" />
  <wx:GridColumn id="gcEstimationDate" runat="server" CommonID="UsageEstimateHistory.UsageEstimateHistoryDateTime" />
  <wx:GridColumn id="gcCycle" runat="server" CommonID="UsageEstimateHistory.Cycle" />
  <wx:GridColumn id="gcRoute" runat="server" CommonID="UsageEstimateHistory.RouteId" />
</wx:Grid>
