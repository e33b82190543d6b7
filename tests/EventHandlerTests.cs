using galveFen.EventHandlers;
using GenericSetup.Container;
using GenericSetup.EventHandlers;
using GenericSetup.EventHandlers.Models;
using GenericSetup.Utility;
using GenericSetup.Wrappers.Sciter;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class EventHandlerTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this resets the static wizard state that an
    /// earlier test may have left behind.
    /// </summary>
    public EventHandlerTests()
    {
        CarrierService.CarrierConfiguration = new CarrierConfiguration();
        WizardConfig.BundleId = null;
        WizardConfig.BundleResources = new Dictionary<string, string>();
    }

    /// <summary>
    /// Each flag becomes CheckBox1, CheckBox2 and so on, with a $type naming DOMCheckBox;
    /// Page(true, false) checks only CheckBox1.
    /// </summary>
    private static string Page(params bool[] boxes) =>
        "{\"Controls\":{" + string.Join(",", boxes.Select((b, i) =>
            $"\"CheckBox{i + 1}\":{{\"$type\":\"GenericSetup.ViewModels.DOMCheckBox, GenericSetup\",\"Value\":\"box\",\"Checked\":{(b ? "true" : "false")}}}")) + "}}";

    /// <summary>
    /// The callback fills answer before Run returns only because InvokePost here runs at once; a
    /// handler that never answers leaves null, and JObject.Parse throws.
    /// </summary>
    private static JObject Send(BaseEventHandler handler, string action, string viewState)
    {
        string answer = null;
        Assert.True(handler.Run(new SenderArgs { Action = action }, viewState, new SciterValue(v => answer = v.ToString())));
        return JObject.Parse(answer);
    }

    private static string CommandLine => CarrierService.CarrierConfiguration.RuntimeInstallCommandLine;

    [Fact]
    public void Setting1GoNextWritesItsFlags()
    {
        Assert.True((bool)Send(new Setting1EventHandler(), "GO_NEXT", Page(false, false, false))["Succeed"]);
        Assert.Equal("0000000101100000", CommandLine);

        Send(new Setting1EventHandler(), "GO_NEXT", Page(true, true, false));
        Assert.Equal("0000000101101010", CommandLine);
    }

    [Fact]
    public void Setting2GoNextKeepsSetting1FlagsAndAddsTheCampaign()
    {
        Send(new Setting1EventHandler(), "GO_NEXT", Page(true, false, true));
        WizardConfig.BundleId = "UT009";
        var setting2 = new Setting2EventHandler();
        Assert.True((bool)Send(setting2, "GO_NEXT", Page(true, true, true, true, true))["Succeed"]);
        Assert.Equal("1110010101110110 /CAMPAIGN 181", CommandLine);

        // Back and next again, on this page and then from Setting1: the campaign is neither overwritten nor doubled.
        Send(setting2, "GO_BACK", Page(false, false, false, false, false));
        Send(setting2, "GO_NEXT", Page(false, false, false, false, false));
        Assert.Equal("0000000101000110 /CAMPAIGN 181", CommandLine);
        Send(new Setting1EventHandler(), "GO_NEXT", Page(false, false, false));
        Assert.Equal("0000000101000000 /CAMPAIGN 181", CommandLine);

        // Cleared first, because the campaign already in the line is kept across pages, as shown
        // above, and would hide whether UT011 adds one.
        CarrierService.CarrierConfiguration.RuntimeInstallCommandLine = "";
        WizardConfig.BundleId = "UT011";
        Send(new Setting2EventHandler(), "GO_NEXT", Page(false, false, false, false, false));
        Assert.Equal("0000000101000000", CommandLine);
    }

    [Fact]
    public void LoadAnswersTheKeptState()
    {
        WizardConfig.BundleResources["CheckBox1"] = "Install the toolbar";
        var handler = new Setting1EventHandler();
        var first = Send(handler, "LOAD", Page(true, false, false));
        Assert.Equal("Install the toolbar", (string)first["ViewState"]["Controls"]["CheckBox1"]["Value"]);
        Assert.Equal("box", (string)first["ViewState"]["Controls"]["CheckBox2"]["Value"]);

        // GO_BACK keeps these boxes, and the later LOAD answers them instead of the ones it is
        // sent.
        Send(handler, "GO_BACK", Page(false, true, false));
        var later = Send(handler, "LOAD", Page(true, true, true));
        Assert.False((bool)later["ViewState"]["Controls"]["CheckBox1"]["Checked"]);
        Assert.True((bool)later["ViewState"]["Controls"]["CheckBox2"]["Checked"]);
        Assert.False((bool)later["ViewState"]["Controls"]["CheckBox3"]["Checked"]);

        // A null view state is still answered, with no controls.
        Assert.Empty(Send(new Setting2EventHandler(), "LOAD", null)["ViewState"]["Controls"]);
    }

    [Fact]
    public void CloseActionsAreAnswered()
    {
        var handler = new Setting2EventHandler();
        foreach (var action in new[] { "CLOSE_REQUEST", "CLOSE_CANCELED", "CLOSE" })
        {
            Assert.True((bool)Send(handler, action, null)["Succeed"]);
        }
    }
}
