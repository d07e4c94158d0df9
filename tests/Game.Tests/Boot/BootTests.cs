/*
 * Boots the game on a new temporary data folder, checks the main menu and the loaded graph, then
 * restarts on the same data. The consent prompt answered on the first boot must not come again,
 * and neither boot may log errors.
 */
using System.Linq;
using CALLENEX.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
    public class BootTests
    {
        [Fact]
        public void Boots_to_the_main_menu_over_the_default_level_and_asks_for_consent_once()
        {
            GameBoot.Start();

            Assert.True(GameBoot.ToMainMenu());
            Assert.Equal("", GameBoot.Errors);
            Assert.True(GameBoot.Window<UIMainMenu>(WindowType.MainMenu).gameObject.activeSelf);
            Assert.Equal("v" + Application.version, GameBoot.UI.GetComponentsInChildren<TextMeshProUGUI>().First(i => i.name == "Version").text);
            // The level's three nodes and the eleven the 1.3 -> 1.4 migration adds.
            Assert.Equal(14, DataManager.GraphData.GraphNodes.Count);
            Assert.NotNull(DataManager.GraphData.GetNodeByEntityID("Storage_5d1c0e2a-6b7f-4f3e-9a41-0c2d8e7b1f10"));
            Assert.NotNull(DataManager.GraphData.GetNodeByEntityID("Mountains_19d8a996-7f02-4e37-9015-95c0e086990d"));

            // Restart keeps the persistent data folder, so a false result from ToMainMenu here
            // means the prompt did not come a second time.
            GameBoot.Restart();

            Assert.False(GameBoot.ToMainMenu());
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
