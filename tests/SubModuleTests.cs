/*
 * Tests the BannerFixer module under xUnit against the game stubs. The static constructor loads
 * the module once, which leaves its Harmony patches on SetClanRelatedRules and OnDone. Before each
 * test, the constructor builds a kingdom holding another clan, a party owned by that clan, a party
 * with no owner, a settlement, and a fresh player clan outside any kingdom. PressDone sets colours
 * 1 and 2, presses Done and returns the six colours the tests compare.
 */
using System;
using System.IO;
using System.Reflection;
using BannerFixer;
using HarmonyLib;
using SandBox.GauntletUI;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.MountAndBlade;
using Xunit;

public class SubModuleTests
{
    private readonly Kingdom _kingdom = new Kingdom();
    private readonly Clan _otherClan = new Clan();
    private readonly MobileParty _otherClanParty = new MobileParty(), _partyWithNoOwner = new MobileParty();
    private readonly Settlement _settlement = new Settlement();

    // As the game does, once.
    static SubModuleTests() => typeof(MBSubModuleBase).GetMethod("OnSubModuleLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new SubModule(), null);

    public SubModuleTests()
    {
        _otherClan.Kingdom = _kingdom;
        _otherClanParty.Party.Owner = new Hero { Clan = _otherClan };
        // MobileParty.All and Clan.PlayerClan are static and shared by every test, so they are
        // reset here to keep objects from earlier tests out.
        MobileParty.All.Clear();
        MobileParty.All.AddRange(new[] { _otherClanParty, _partyWithNoOwner });
        _kingdom.Settlements.Add(_settlement);
        Clan.PlayerClan = new Clan();
    }

    private uint[] PressDone()
    {
        var screen = new MBBannerEditorGauntletScreen(Clan.PlayerClan);
        screen.DataSource.BannerVM.PrimaryColor = 1;
        screen.DataSource.BannerVM.SigilColor = 2;
        screen.OnDone();
        // The order is the kingdom's Color, Color2, PrimaryBannerColor and SecondaryBannerColor,
        // then the other clan's primary and icon colours. So { 1, 2, 1, 2, 1, 2 } means the
        // primary colour 1 reached every primary slot.
        return new[] { _kingdom.Color, _kingdom.Color2, _kingdom.PrimaryBannerColor, _kingdom.SecondaryBannerColor, _otherClan.Banner.PrimaryColor, _otherClan.Banner.IconColor };
    }

    [Fact]
    public void LoadingAppliesBothPatches()
    {
        Assert.Contains("mod.bannerlord.bannerfixer", Harmony.GetPatchInfo(AccessTools.Method(typeof(BannerEditorVM), "SetClanRelatedRules")).Owners);
        Assert.Contains("mod.bannerlord.bannerfixer", Harmony.GetPatchInfo(AccessTools.Method(typeof(MBBannerEditorGauntletScreen), "OnDone")).Owners);
    }

    [Fact]
    public void EditorInAKingdomCanChangeTheBackground()
    {
        Clan.PlayerClan.Kingdom = _kingdom;
        Assert.True(new MBBannerEditorGauntletScreen(Clan.PlayerClan).DataSource.CanChangeBackgroundColor);
    }

    [Fact]
    public void DoneInAKingdomGivesItAndItsOtherClansTheColours()
    {
        Clan.PlayerClan.Kingdom = _kingdom;
        Assert.Equal(new uint[] { 1, 2, 1, 2, 1, 2 }, PressDone());
        Assert.True(_otherClanParty.Party.Visuals.IsMapIconDirty && _settlement.Party.Visuals.IsMapIconDirty);
        Assert.False(_partyWithNoOwner.Party.Visuals.IsMapIconDirty);
    }

    [Fact]
    public void DoneWithNoKingdomChangesNothingElse()
    {
        // new uint[6] is six zeros: without a kingdom, neither the kingdom nor the other clan gets
        // a colour.
        Assert.Equal(new uint[6], PressDone());
        Assert.False(_otherClanParty.Party.Visuals.IsMapIconDirty || _settlement.Party.Visuals.IsMapIconDirty);
    }

    [Fact]
    public void FailureInResetKingdomColorsIsShown()
    {
        var output = new StringWriter();
        // The stub InformationManager writes to Console, so redirecting it captures the shown
        // message.
        Console.SetOut(output);
        SubModule.ResetKingdomColors(null, 1, 2);
        // Trim drops the line ending that WriteLine adds.
        Assert.Equal("Error with method 3.", output.ToString().Trim());
    }
}
