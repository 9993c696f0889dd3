<%@ Control Language="C#" Inherits="Welririx.MeterManagement.Water.WaterUsageEstimateInfoviewerExceptionsTab" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:GroupArea id="gaExceptionDetail" runat="server" GroupingText="Exceptions">
  <wx:Grid id="grdException" runat="server" ClickMethod="OnClickReading">
    <wx:GridColumn id="gcAssetKey" runat="server" />
    <wx:GridColumn id="gcReadingKey" runat="server" />
    <wx:GridColumn id="gcDescription" runat="server" />
  </wx:Grid>
</wx:GroupArea>
