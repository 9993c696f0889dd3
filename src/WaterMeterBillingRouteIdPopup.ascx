<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:Grid id="grdRoute" runat="server" Table="Route" KeyColumn="RouteKey">
  <wx:GridColumn id="gcRouteId" runat="server" CommonID="Route.RouteId" />
  <wx:GridColumn id="gcReadingCycle" runat="server" CommonID="Route.ReadingCycle" />
</wx:Grid>
