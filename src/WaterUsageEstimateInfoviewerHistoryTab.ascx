<%@ Control Language="C#" Inherits="Welririx.MeterManagement.Water.WaterUsageEstimateInfoviewerHistoryTab" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:GroupArea id="gaEstimationHistory" runat="server" GroupingText="Estimation History">
  <wx:EditBox id="ebEstimationHistory" runat="server" ReadOnly="true" DataField="UsageEstimateHistory.UsageEstimateHistoryKey" />
  <wx:EditBox id="ebEstimationDate" runat="server" ReadOnly="true" DataField="UsageEstimateHistory.UsageEstimateHistoryDateTime" />
  <wx:EditBox id="ebEstimationRuleGroup" runat="server" ReadOnly="true" DataField="UsageEstimateHistory.EstimationRuleGroup" />
  <wx:EditBox id="ebCycle" runat="server" ReadOnly="true" DataField="UsageEstimateHistory.Cycle.Code" />
  <wx:EditBox id="ebRoute" runat="server" ReadOnly="true" DataField="UsageEstimateHistory.Route.RouteId" />
  <wx:EditBox id="ebNoOfEstimations" runat="server" ReadOnly="true" DataField="UsageEstimateHistory.NumberOfEstimations" />
</wx:GroupArea>
