// Plays the game's part: loads the module as its SubModule.xml says, opens the banner editor for
// the player's clan, presses Done with the two colours given and prints the outcome.
using System;
using System.Reflection;
using System.Xml.Linq;
using SandBox.GauntletUI;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

static class Program
{
    static void Main(string[] args)
    {
        // Relative paths below, "SubModule.xml" and the DLL named inside it, are resolved against
        // the current directory, so it is set to the executable's folder whatever folder the
        // process was started from.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // Only the first SubModule element under SubModules is read; its DLLName and
        // SubModuleClassType value attributes give the assembly file and the full class name to
        // create.
        XElement subModule = XElement.Load("SubModule.xml").Element("SubModules").Element("SubModule");
        Assembly dll = Assembly.LoadFrom(subModule.Element("DLLName").Attribute("value").Value);
        object module = dll.CreateInstance(subModule.Element("SubModuleClassType").Attribute("value").Value);
        // OnSubModuleLoad is protected, so it is reached through reflection with NonPublic
        // binding; invoking the base method dispatches to the module's override, as the game's own
        // load call would.
        typeof(MBSubModuleBase).GetMethod("OnSubModuleLoad", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, null);

        var kingdom = new Kingdom();
        var otherClan = new Clan { Kingdom = kingdom };
        MobileParty otherClanParty = new MobileParty(), partyWithNoOwner = new MobileParty();
        otherClanParty.Party.Owner = new Hero { Clan = otherClan };
        MobileParty.All.AddRange(new[] { otherClanParty, partyWithNoOwner });
        var settlement = new Settlement();
        kingdom.Settlements.Add(settlement);
        // A third argument "--no-kingdom" leaves the player's clan outside the kingdom. The
        // Kingdom setter then adds nothing to kingdom.Clans.
        Clan.PlayerClan = new Clan { Kingdom = args.Length > 2 && args[2] == "--no-kingdom" ? null : kingdom };

        var editor = new MBBannerEditorGauntletScreen(Clan.PlayerClan);
        // Inside a kingdom the stub screen passes false to SetClanRelatedRules, so a printed True
        // here comes from the loaded module.
        Console.WriteLine("Background colour can be changed: " + editor.DataSource.CanChangeBackgroundColor);
        // Both colours are parsed as hexadecimal, so "FF0000FF" gives 0xFF0000FF; with fewer than
        // two arguments args[0] or args[1] throws.
        editor.DataSource.BannerVM.PrimaryColor = Convert.ToUInt32(args[0], 16);
        editor.DataSource.BannerVM.SigilColor = Convert.ToUInt32(args[1], 16);
        editor.OnDone();

        // X8 prints each uint as eight upper-case hex digits padded with zeros, so 1 prints as
        // 00000001.
        Console.WriteLine("Kingdom colours: {0:X8} {1:X8} {2:X8} {3:X8}", kingdom.Color, kingdom.Color2, kingdom.PrimaryBannerColor, kingdom.SecondaryBannerColor);
        Console.WriteLine("Banners: player's clan {0:X8} {1:X8}, other clan {2:X8} {3:X8}", Clan.PlayerClan.Banner.PrimaryColor, Clan.PlayerClan.Banner.IconColor, otherClan.Banner.PrimaryColor, otherClan.Banner.IconColor);
        Console.WriteLine("Marked for redraw: other clan's party {0}, party with no owner {1}, settlement {2}", otherClanParty.Party.Visuals.IsMapIconDirty, partyWithNoOwner.Party.Visuals.IsMapIconDirty, settlement.Party.Visuals.IsMapIconDirty);
    }
}
