<%@ Page Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<wx:GroupArea id="gaReading" runat="server" GroupingText="Meter Reading">
  <wx:Label id="lblAssetKey" runat="server" DataField="MeterReading.WaterMeter.AssetKey" />
  <wx:Label id="lblReadingKey" runat="server" DataField="MeterReading.ReadingKey" />
  <wx:Label id="lblReadingDate" runat="server" DataField="MeterReading.ReadingDateTime" />
  <wx:Label id="lblReading" runat="server" DataField="MeterReading.Reading" />
  <wx:Label id="lblUsage" runat="server" DataField="MeterReading.Usage" />
  <wx:Label id="lblIsEstimate" runat="server" DataField="MeterReading.IsEstimate" />
  <wx:Label id="lblIsReadyToBill" runat="server" DataField="MeterReading.IsReadyToBill" />
</wx:GroupArea>
