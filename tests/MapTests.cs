/*
 * Each test drives the map scene through the Game harness. It starts a fresh game, writes level
 * results or resources into the active profile, then opens "Map" and runs the game so the scene
 * reads that profile before any assertion. Checks find objects by name and read button
 * interactability, sprite names and text. Input goes in as command strings to Game.Do. The meta
 * shop and UpgradableMetaObject tests follow money through a run of purchases, so each step
 * depends on the balance left by the one before it.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common;
using Belmera.Game.Resources;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MapTests
    {
        // Opens the map for a profile with these levels complete (name, stars).
        private static void ToMap(params (int Level, int Stars)[] results)
        {
            // Results are written after Game.Start and before Game.Open, so the map sees them when
            // it loads; Run(1) lets the scene finish starting before the caller asserts.
            Game.Start();
            foreach (var (level, stars) in results)
            {
                // Results are keyed by the level's scene name from Scenes.LevelName; any level not
                // passed in keeps whatever a fresh profile holds.
                var result = Game.Profile.GetLevelResult(Scenes.LevelName(level));
                result.Complete = true;
                result.StarsCount = stars;
            }
            Game.Open("Map");
            Game.Run(1);
        }

        /// <summary>
        /// Visual state is checked through the Image's sprite name, such as "selected", "completed"
        /// or "3 stars".
        /// </summary>
        private static string Picture(string name) => Game.Find<Image>(name).sprite.name;

        [Fact]
        public void MapShowsProgressAndADoubleClickPlays()
        {
            // Levels 1–3 are complete with 3, 1 and 0 stars. That makes level 4 playable and level
            // 5 locked, giving the expected [true, true, true, true, false].
            ToMap((1, 3), (2, 1), (3, 0));
            Assert.Equal(new[] { true, true, true, true, false }, Enumerable.Range(1, 5).Select(i => Game.Find<Button>(Scenes.LevelName(i)).interactable));
            Assert.Equal("selected", Picture("Level 4"));
            Assert.Equal("completed", Picture("Level 1"));
            Assert.Equal(new[] { "3 stars", "1 star", "no stars" }, new[] { 1, 2, 3 }.Select(i => Picture($"Level {i} stars")));
            // Level 4 has no result yet, so its star image stays hidden while its number label
            // still reads "4".
            Assert.False(Game.Shown("Level 4 stars"));
            Assert.Equal("4", Game.Text("Level 4 number"));
            // With only three levels done, both Next chapter and the meta shop stay unavailable;
            // the cheat and meta shop tests open them by completing Level 10.
            Assert.False(Game.Shown("Next chapter"));
            Assert.False(Game.Find<Button>("Meta shop").interactable);

            Game.Do("hover Level 2");
            // Hovering moves the single hover selector onto the hovered level, and leaving hides
            // it again.
            Assert.Equal(Game.Find("Level 2").transform.position, Game.Find("Hover selector").transform.position);
            Assert.Contains("image Hover selector (picture: selector)", Game.Screen());
            Game.Do("leave Level 2");
            Assert.False(Game.Shown("Hover selector"));

            var scroll = Game.Find<ScrollRect>("Map scroll");
            // Worked number: from 0.5, one click of Scroll down lowers the normalized position to
            // 0.4, checked to three decimals, so a single click steps it by 0.1.
            scroll.verticalNormalizedPosition = 0.5f;
            Game.Do("click Scroll down");
            Assert.Equal(0.4f, scroll.verticalNormalizedPosition, 3);

            // One click only moves the selection. Level 2 becomes "selected", level 4 falls back
            // to "completed", and the scene stays Map.
            Game.Do("click Level 2", "wait 0.5");
            Assert.Equal("selected", Picture("Level 2"));
            Assert.Equal("completed", Picture("Level 4"));
            Assert.Equal("Map", Game.Scene);
            // A double click loads the level. Until polls because the scene change does not happen
            // within the same Do call.
            Game.Do("click Level 2", "click Level 2");
            Assert.True(Game.Until(() => Game.Scene == "Level 2"));
        }

        // With cheats, "Unlock next level" completes the next level with 3 stars and the
        // checks follow (Next chapter after level 10 with 30 stars).
        [Fact]
        public void CheatUnlocksTheNextLevel()
        {
            // Levels 1–9 with 3 stars each give 27 stars; the cheat's 3 stars on level 10 bring
            // the total to 30.
            ToMap(Enumerable.Range(1, 9).Select(i => (i, 3)).ToArray());
            Cheats.Enabled = true;
            Assert.False(Game.Shown("Next chapter"));
            // The cheat writes the result into the profile, and the map updates in the same step:
            // the star picture and Next chapter change without reopening the scene.
            Game.Do("gui Unlock next level");
            var result = Game.Profile.GetLevelResult("Level 10");
            Assert.True(result.Complete);
            Assert.Equal(3, result.StarsCount);
            Assert.Equal("3 stars", Picture("Level 10 stars"));
            Assert.True(Game.Shown("Next chapter"));
            Assert.True(Game.Find<Button>("Next chapter").interactable);
        }

        [Fact]
        public void MapTutorialsShowOnce()
        {
            Game.Start();
            // Two results are marked complete under different key styles. Together they bring up
            // the map tutorial and the meta map tutorial with its shop arrow.
            Game.Profile.GetLevelResult("level_45").Complete = true;
            Game.Profile.GetLevelResult("Level 10").Complete = true;
            Game.Open("Map");
            Game.Run(1);
            Assert.True(Game.Shown("Map tutorial window"));
            Assert.True(Game.Shown("Meta map tutorial window"));
            Assert.True(Game.Shown("Meta shop arrow"));
            Game.Do("click Close tutorial", "click Close meta tutorial");
            Assert.False(Game.Shown("Map tutorial window"));
            Assert.False(Game.Shown("Meta map tutorial window"));
            Assert.False(Game.Shown("Meta shop arrow"));

            // Going to Main and back loads the map fresh; the tutorials stay closed, so having
            // closed them is kept across scene loads.
            Game.Open("Main");
            Game.Open("Map");
            Game.Run(1);
            Assert.False(Game.Shown("Map tutorial window"));
            Assert.False(Game.Shown("Meta map tutorial window"));
        }

        [Fact]
        public void MetaShopTurnsStarsIntoUpgrades()
        {
            Game.Start();
            // Level 10 is complete but no stars are set, which leaves the meta shop reachable with
            // no stars to convert.
            Game.Profile.GetLevelResult("Level 10").Complete = true;
            Game.Open("Map");
            Game.Run(1);
            // With no stars, the tutorial gives 300; the upgrade window waits off screen.
            Game.Do("click Meta shop", "click Buy");
            // The 300 comes from the tutorial alone. "button Buy" is absent from the screen dump
            // while the upgrade window sits off screen.
            Assert.Equal("300", Game.Text("Meta money"));
            Assert.Equal(Text("meta_t1"), Game.Text("Meta shop tutorial text"));
            Assert.Contains("image Meta shop arrow 1 (picture: arrow)", Game.Screen());
            Assert.DoesNotContain("button Buy", Game.Screen());

            // Each Next advances the tutorial text; selecting MetaRescuer fills the upgrade window
            // for level 1 at price 100.
            Game.Do("click Next", "click MetaRescuer");
            Assert.Equal(Text("meta_t3"), Game.Text("Meta shop tutorial text"));
            Assert.Equal("Rescuers", Game.Text("Upgrade title"));
            Assert.Equal("Rescuer level 1", Game.Text("Upgrade name"));
            Assert.Equal("Rescuers run faster (level 1).", Game.Text("Upgrade description"));
            Assert.Equal("Price: 100", Game.Text("Upgrade price"));
            Assert.True(Game.Find<Button>("Buy").interactable);
            Assert.Equal(0, ResourceMarket.GetPersistentResource("MetaRescuer"));

            // Worked number: 300 − 100 = 200 money, the MetaRescuer count goes from 0 to 1, and
            // the next price shown is 200.
            Game.Do("click Next", "click Buy");
            Assert.Equal(1, ResourceMarket.GetPersistentResource("MetaRescuer"));
            Assert.Equal("200", Game.Text("Meta money"));
            Assert.Equal("Rescuer level 2", Game.Text("Upgrade name"));
            Assert.Equal("Price: 200", Game.Text("Upgrade price"));
            Assert.Equal(Text("meta_t5"), Game.Text("Meta shop tutorial text"));
            Game.Do("click Next");
            Assert.False(Game.Shown("Meta shop tutorial window"));

            // 200 buys level 2 (200), then level 3 (300) is out of reach; Cancel moves the window away.
            Game.Do("click Buy");
            // Worked number: 200 − 200 = 0 money at level 2. Level 3 costs 300, so Buy turns
            // non-interactable.
            Assert.Equal(2, ResourceMarket.GetPersistentResource("MetaRescuer"));
            Assert.Equal("0", Game.Text("Meta money"));
            Assert.False(Game.Find<Button>("Buy").interactable);
            Game.Do("click Close upgrade");
            Assert.DoesNotContain("button Buy", Game.Screen());

            // Stars earned since are worth 100 each when the shop opens again.
            Game.Profile.Stars = 4;
            Game.Do("click Back", "click Meta shop");
            // Worked number: 4 stars become 400 money. The profile's star count drops to 0 on
            // conversion, and the finished tutorial stays closed.
            Assert.Equal("400", Game.Text("Meta money"));
            Assert.Equal(0, Game.Profile.Stars);
            Assert.False(Game.Shown("Meta shop tutorial window"));
        }

        /// <summary>
        /// Tutorial texts are compared against the localization manager's current strings rather
        /// than fixed wording.
        /// </summary>
        private static string Text(string key) => Belmera.Common.Localization.LocalizationManager.Instance.GetString(key);

        // Composed as a map scene would hold it.
        [Fact]
        public void UpgradableMetaObjectSpendsMoneyUpToLevel2()
        {
            Game.Start();
            Game.Profile.GetLevelResult("Level 2").Complete = true;
            Game.Profile.SavePersistentResourceCount("Money", 250);
            Game.Open("Map");
            // The component is built by hand with one child per level under the camp. Its fields
            // are filled through Scenes.Set before the first Run, so its start-up sees them.
            var camp = Scenes.Obj("Camp").AddComponent<UpgradableMetaObject>();
            var levels = Enumerable.Range(0, 3).Select(i => Scenes.Obj("Camp " + i, camp.transform)).ToList();
            Scenes.Set(camp, "unlock", 2);
            Scenes.Set(camp, "resource", Scenes.Asset<Resource>("MetaCamp"));
            Scenes.Set(camp, "moneyResource", Scenes.Asset<Resource>("Money"));
            Scenes.Set(camp, "gameObjects", levels);
            Scenes.Set(camp, "prices", new List<int> { 100, 200 });
            // At count 0 only the first child, Camp 0, is active.
            Game.Run(0.1f);
            Assert.Equal(new[] { "Camp 0" }, levels.Where(go => go.activeInHierarchy).Select(go => go.name));

            // Worked number: 250 money pays the 100 price, leaving 150 and showing Camp 1. The
            // second call would cost 200, which is more than 150, so nothing changes.
            camp.Upgrade();
            camp.Upgrade();
            Assert.Equal(new[] { "Camp 1" }, levels.Where(go => go.activeInHierarchy).Select(go => go.name));
            Assert.Equal(150, Game.Profile.GetPersistentResourceCount("Money"));
            // With 1000, the level 2 upgrade costs 200, leaving 800. The next call is at the last
            // entry of prices, which holds two entries, so money stays 800 and MetaCamp stays 2.
            Game.Profile.SavePersistentResourceCount("Money", 1000);
            camp.Upgrade();
            camp.Upgrade();
            Assert.Equal(new[] { "Camp 2" }, levels.Where(go => go.activeInHierarchy).Select(go => go.name));
            Assert.Equal(800, Game.Profile.GetPersistentResourceCount("Money"));
            Assert.Equal(2, Game.Profile.GetPersistentResourceCount("MetaCamp"));
        }
    }
}
