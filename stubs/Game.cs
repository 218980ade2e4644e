// The game's plain stand-in, not the game: only the members that the module, the tests and the
// example call.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;

namespace TaleWorlds.Library
{
    public struct Color
    {
        /// <summary>
        /// The body is empty, so the four components are dropped, unlike the game's Color, which
        /// keeps them.
        /// </summary>
        public Color(float red, float green, float blue, float alpha) { }
    }

    public class InformationMessage
    {
        public readonly string Information;

        public InformationMessage(string information, Color color) => Information = information;
    }

    public static class InformationManager
    {
        /// <summary>
        /// This writes the text to the console and ignores the colour, whereas the game shows the
        /// message in its on-screen message log.
        /// </summary>
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected virtual void OnSubModuleLoad() { }
    }
}

namespace TaleWorlds.Core
{
    public class Banner
    {
        public uint PrimaryColor, IconColor;

        public void ChangePrimaryColor(uint color) => PrimaryColor = color;

        public void ChangeIconColors(uint color) => IconColor = color;
    }

    public class BannerVM
    {
        public uint PrimaryColor, SigilColor;

        public uint GetPrimaryColor() => PrimaryColor;

        public uint GetSigilColor() => SigilColor;
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class Clan
    {
        public static Clan PlayerClan;
        public readonly Banner Banner = new Banner();
        private Kingdom _kingdom;

        // A clan that joins a kingdom stands among its clans.
        public Kingdom Kingdom
        {
            get => _kingdom;
            set => (_kingdom = value)?.Clans.Add(this);
        }
    }

    public class Kingdom
    {
        public uint Color { get; private set; }
        public uint Color2 { get; private set; }
        public uint PrimaryBannerColor { get; private set; }
        public uint SecondaryBannerColor { get; private set; }
        public readonly List<Clan> Clans = new List<Clan>();
        public readonly List<Settlement> Settlements = new List<Settlement>();
    }

    public class Hero
    {
        public Clan Clan;
    }

    public class PartyVisuals
    {
        public bool IsMapIconDirty;

        public void SetMapIconAsDirty() => IsMapIconDirty = true;
    }

    public class PartyBase
    {
        public Hero Owner;
        public readonly PartyVisuals Visuals = new PartyVisuals();
    }

    public class MobileParty
    {
        public static readonly List<MobileParty> All = new List<MobileParty>();
        public readonly PartyBase Party = new PartyBase();
    }

    public class Settlement
    {
        public readonly PartyBase Party = new PartyBase();
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public class BannerEditorVM
    {
        public readonly BannerVM BannerVM = new BannerVM();
        public bool CanChangeBackgroundColor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetClanRelatedRules(bool canChangeBackgroundColor) => CanChangeBackgroundColor = canChangeBackgroundColor;
    }
}

namespace SandBox.GauntletUI
{
    public class BannerEditorView
    {
        public readonly BannerEditorVM DataSource = new BannerEditorVM();
    }

    public class MBBannerEditorGauntletScreen
    {
        private readonly BannerEditorView _bannerEditorLayer = new BannerEditorView();
        private readonly Clan _clan;

        // A clan inside a kingdom keeps the kingdom's background colour.
        public MBBannerEditorGauntletScreen(Clan clan)
        {
            _clan = clan;
            DataSource.BannerVM.PrimaryColor = clan.Banner.PrimaryColor;
            DataSource.BannerVM.SigilColor = clan.Banner.IconColor;
            DataSource.SetClanRelatedRules(clan.Kingdom == null);
        }

        public BannerEditorVM DataSource => _bannerEditorLayer.DataSource;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDone()
        {
            _clan.Banner.ChangePrimaryColor(DataSource.BannerVM.PrimaryColor);
            _clan.Banner.ChangeIconColors(DataSource.BannerVM.SigilColor);
        }
    }
}
