/*
 * A Bannerlord submodule that uses Harmony to let the banner editor change the background colour
 * and to copy the chosen colours onto the player's kingdom. OnSubModuleLoad applies the patches.
 * The SetClanRelatedRules prefix forces the background-colour flag on. The OnDone prefix reads the
 * screen's private fields and, for a clan in a kingdom, passes the primary and sigil colours to
 * ResetKingdomColors. That method sets the kingdom's colours, recolours the other clans' banners
 * and flags the kingdom's map icons for redraw. Errors are caught and shown as red in-game
 * messages.
 */
using HarmonyLib;
using SandBox.GauntletUI;
using System;
using System.Windows.Forms;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace BannerFixer
{
    public class SubModule : MBSubModuleBase
    {
        [HarmonyPatch(typeof(TaleWorlds.CampaignSystem.ViewModelCollection.BannerEditorVM), "SetClanRelatedRules")]
        public class SetClanRelatedRulesPatch
        {
            /// <summary>
            /// Returning true runs SetClanRelatedRules with background colour editing forced on.
            /// </summary>
            private static bool Prefix(ref bool canChangeBackgroundColor)
            {
                try
                {
                    // Enable background color changes
                    canChangeBackgroundColor = true;

                    // Run the original method with it
                    return true;
                }
                catch
                {
                    InformationManager.DisplayMessage(new InformationMessage("Error patching method 1.", new Color(1f, 0f, 0f, 1f)));
                    // Even on error the original method still runs, only without the forced flag.
                    return true;
                }
            }
        }

        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();
            try
            {
                // PatchAll scans this assembly for classes marked with HarmonyPatch, here the two
                // nested ones, and installs them at load time.
                new Harmony("mod.bannerlord.bannerfixer").PatchAll();
            }
            catch (Exception e)
            {
                // InnerException may be null; the null-conditional yields null, which string
                // concatenation treats as empty.
                string message = "Error patching:\n" + e.Message + " \n\n" + e.InnerException?.Message;
                MessageBox.Show(message);
            }
        }

        /// <summary>
        /// playerClan must not be null, or reading Kingdom throws; in the OnDone prefix that lands
        /// in its catch.
        /// </summary>
        public static bool IsInKingdom(Clan playerClan)
        {
            if (playerClan.Kingdom != null)
            {
                return true;
            }
            return false;
        }

        // Use Harmony to apply the Prefix to the method in the external library
        [HarmonyPatch(typeof(MBBannerEditorGauntletScreen), "OnDone")]
        public class MBBannerEditorGauntletScreen_OnDone
        {
            public static object KingdomColorModule { get; private set; }

            /// <summary>
            /// Being a void prefix, this runs before OnDone and never blocks it, so the colours are
            /// read while the editor still holds them.
            /// </summary>
            private static void Prefix(MBBannerEditorGauntletScreen __instance)
            {
                try
                {
                    // Get the banner editor layer
                    var bannerEditorLayer = Traverse.Create(__instance).Field("_bannerEditorLayer").GetValue<BannerEditorView>();

                    Clan playerClan = Traverse.Create(__instance).Field("_clan").GetValue<Clan>();

                    if (IsInKingdom(playerClan))
                    {
                        Kingdom kingdom = playerClan.Kingdom;

                        // The primary (background) colour becomes Color and PrimaryBannerColor,
                        // and the sigil colour becomes Color2 and SecondaryBannerColor.
                        uint color = bannerEditorLayer.DataSource.BannerVM.GetPrimaryColor();
                        uint color2 = bannerEditorLayer.DataSource.BannerVM.GetSigilColor();

                        ResetKingdomColors(kingdom, color, color2);
                    }
                }
                catch
                {
                    InformationManager.DisplayMessage(new InformationMessage("Error patching method 2.", new Color(1f, 0f, 0f, 1f)));
                }
            }
        }


        public static void ResetKingdomColors(Kingdom kingdom, uint color, uint color2)
        {
            try
            {
                // Get the player clan
                Clan playerClan = Clan.PlayerClan;

                // Use Traverse to access the kingdom's color properties
                var kingdomTraverse = Traverse.Create(kingdom);

                // Traverse sets these properties by name through reflection, whatever their setter
                // access.
                kingdomTraverse.Property("Color").SetValue(color);
                kingdomTraverse.Property("Color2").SetValue(color2);

                kingdomTraverse.Property("PrimaryBannerColor").SetValue(color);
                kingdomTraverse.Property("SecondaryBannerColor").SetValue(color2);

                // Loop through each clan in the kingdom
                foreach (Clan clan in kingdom.Clans)
                {
                    // Skip the player's clan
                    if (clan == playerClan)
                        continue;

                    // Get the banner from the clan
                    Banner banner = clan.Banner;
                    // These read back the values just written, so each clan gets color as
                    // background and color2 on its icons.
                    banner?.ChangePrimaryColor(kingdom.PrimaryBannerColor);
                    banner?.ChangeIconColors(kingdom.SecondaryBannerColor);
                }

                // Update map icons for the kingdom's parties
                foreach (var party in MobileParty.All)
                {
                    // Parties with no owner or no clan get null here, which never equals the
                    // non-null kingdom, so they are skipped.
                    var partyKingdom = party.Party.Owner?.Clan?.Kingdom;
                    if (partyKingdom == kingdom)
                    {
                        // Marking the icon dirty makes the map rebuild it with the new banner
                        // colours.
                        party.Party.Visuals?.SetMapIconAsDirty();
                    }
                }

                // Update visuals for all settlements
                foreach (var settlement in kingdom.Settlements)
                {
                    settlement.Party.Visuals?.SetMapIconAsDirty();
                }
            }
            catch
            {
                // One catch covers the whole method, so steps that finished before a failure stay
                // applied.
                InformationManager.DisplayMessage(new InformationMessage("Error with method 3.", new Color(1f, 0f, 0f, 1f)));
            }
        }
    }
}
