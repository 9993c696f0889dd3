<%@ Control Language="C#" Inherits="Welririx.MeterManagement.Water.WaterUsageEstimateLookup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:SearchGridLayout id="sglContainer" runat="server">
  <wx:GroupArea id="gaLookup" runat="server" GroupingText="Lookup">
    <wx:EditBox id="ebRoute" runat="server" CommonID="UsageEstimateHistory.RouteId" ClickMethod="OnClickRoutePopup" />
    <wx:EditBox id="ebCycle" runat="server" CommonID="UsageEstimateHistory.Cycle" />
    <wx:EditBox id="ebEstimationHistory" runat="server" CommonID="UsageEstimateHistory.UsageEstimateHistoryKey" DataType="Integer" ClickMethod="OnClickEstimationHistoryPopup" />
    <wx:EditBox id="ebEstimationDate" runat="server" CommonID="UsageEstimateHistory.UsageEstimateHistoryDateTime" DataType="Date" />
  </wx:GroupArea>
  <wx:GroupArea id="gaUsageEstimateResults" runat="server" GroupingText="Results">
    <wx:Grid id="gcUsageEstimateResults" runat="server" Table="UsageEstimateHistory" KeyColumn="UsageEstimateHistoryKey">
      <wx:GridColumn id="gcUsageEstimateHistoryKey" runat="server" CommonID="UsageEstimateHistory.UsageEstimateHistoryKey" />
      <wx:GridColumn id="gcNumberOfEstimations" runat="server" CommonID="UsageEstimateHistory.NumberOfEstimations" />
      <wx:GridColumn id="gcCycle" runat="server" CommonID="UsageEstimateHistory.Cycle" />
      <wx:GridColumn id="gcEstimationDate" runat="server" CommonID="UsageEstimateHistory.UsageEstimateHistoryDateTime" />
      <wx:GridColumn id="gcRoute" runat="server" CommonID="UsageEstimateHistory.RouteId" />
    </wx:Grid>
  </wx:GroupArea>
</wx:SearchGridLayout>
