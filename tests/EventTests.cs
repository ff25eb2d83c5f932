/*
 * Checks that each handler on the simulator object's events receives the values its setters raise,
 * and that a removed handler gets nothing afterwards while the other handler on the same event
 * still does.
 */
using System.Collections.Generic;
using Microsoft.VisualBasic;
using S7PROSIMLib;
using Xunit;

public class EventTests
{
    [Fact]
    public void HandlersReceiveRaisedValuesUntilRemoved()
    {
        S7ProSim sim = (S7ProSim)Interaction.CreateObject("S7wspsmx.S7ProSim");
        List<string> first = new List<string>(), second = new List<string>(), modes = new List<string>();
        IS7ProSimEvents_PLCSimStateChangedEventHandler removed = state => first.Add(state);
        sim.PLCSimStateChanged += removed;
        sim.PLCSimStateChanged += state => second.Add(state);
        sim.ScanModeChanged += mode => modes.Add(mode);

        sim.SetState("RUN");
        sim.SetScanMode(ScanModeConstants.SingleScan);
        sim.PLCSimStateChanged -= removed;
        sim.SetState("STOP");

        Assert.Equal(new[] { "RUN" }, first);
        Assert.Equal(new[] { "RUN", "STOP" }, second);
        // SetScanMode raises the enum value's name, so the mode arrives as the string SingleScan.
        Assert.Equal(new[] { "SingleScan" }, modes);
    }
}
