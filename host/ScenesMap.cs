/*
 * Builds the map scene in code: a scrollable map with ten level buttons sharing one hover
 * selector, Play and Main menu buttons, a next chapter button guarded by level and star checks,
 * the map and meta map tutorials, and the meta shop panel with its upgrade window and tutorial.
 * Components are wired through Set by field name, and MetaShop lines up items, window positions,
 * titles and prices by index, so item i goes with upgrade types 3i to 3i+2. The meta map tutorial
 * is built before the shop because the shop's tutorial is given it.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using Level.Meta;
using Main;
using Map;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public static void BuildMap()
        {
            var canvas = Canvas().transform;
            // `Map.Map` names the Map type inside the Map namespace; the ScrollRect and scrollbar
            // are its children, while CustomScrollRect sits on this object itself.
            var map = Obj("Map", canvas).AddComponent<Map.Map>();
            var scrollRect = Add<ScrollRect>("Map scroll", map.transform);
            var scroll = map.gameObject.AddComponent<CustomScrollRect>();
            Set(scroll, "_scrollRect", scrollRect);
            Set(scroll, "_scrollBar", Add<Scrollbar>("Map scrollbar", map.transform));
            // The scroll buttons call CustomScrollRect, not the ScrollRect directly.
            Button("Scroll up", map.transform, scroll.ScrollUp);
            Button("Scroll down", map.transform, scroll.ScrollDown);

            // One selector picture, hidden from the start, is shared by every level button.
            var selector = Picture("Hover selector", scrollRect.transform, "selector");
            selector.gameObject.SetActive(false);
            var buttons = new List<LevelButton>();
            // Levels 1 to 10, each unlocking after the one before and level 1 after itself: i = 1
            // passes LevelName(1) twice, i = 4 passes LevelName(4) unlocked after LevelName(3).
            for (int i = 1; i <= 10; i++)
            {
                buttons.Add(LevelButton(scrollRect.transform, LevelName(i), LevelName(i == 1 ? 1 : i - 1), selector.gameObject));
            }
            // The list holds the buttons in level order, level 1 first.
            Set(map, "_levelButtons", buttons);
            Set(map, "_selectedLevelImage", Image("Selected level", scrollRect.transform));
            Set(map, "_scrollRect", scrollRect);
            Button("Play", map.transform, map.PlayLevel, "map_play");
            Button("Main menu", map.transform, () => SceneSingleton<SceneSwitcher>.Instance.SwitchScene("Main"), "map_main_menu");

            // Appears after level 10, usable with all of chapter 1's stars.
            var nextChapter = Button("Next chapter", map.transform, scroll.ScrollDown, "map_next_chapter");
            // LevelCheck is added here and fetched back with GetComponent on the next line to set
            // `_hide`.
            Set(nextChapter.gameObject.AddComponent<LevelCheck>(), "_activeAfterLevel", LevelName(10));
            Set(nextChapter.GetComponent<LevelCheck>(), "_hide", true);
            // 30 stars is ten levels at up to three stars each, the most the level buttons show.
            Set(nextChapter.gameObject.AddComponent<StarsCheck>(), "_starsToActivate", 30);

            var mapTutorial = Add<MapTutorial>("Map tutorial", map.transform);
            // Both tutorial windows start inactive under their tutorial objects; their buttons
            // call Close and Deactivate respectively.
            var mapTutorialWindow = Obj("Map tutorial window", mapTutorial.transform, false);
            Text("Map tutorial text", mapTutorialWindow.transform, "map_tutorial");
            Button("Close tutorial", mapTutorialWindow.transform, mapTutorial.Close, "ok");
            Set(mapTutorial, "_tutorialWindow", mapTutorialWindow);

            var metaMapTutorial = Add<MetaMapTutorial>("Meta map tutorial", map.transform);
            var metaWindow = Obj("Meta map tutorial window", metaMapTutorial.transform, false);
            Text("Meta map tutorial text", metaWindow.transform, "meta_map_tutorial");
            Button("Close meta tutorial", metaWindow.transform, metaMapTutorial.Deactivate, "ok");
            Set(metaMapTutorial, "window", metaWindow);
            // The shop arrow is hidden at the start and handed to the meta map tutorial along with
            // its window.
            var arrow = Image("Meta shop arrow", metaMapTutorial.transform).gameObject;
            arrow.SetActive(false);
            Set(metaMapTutorial, "arrow", arrow);

            // The shop needs the meta map tutorial, so it is built after it.
            var shop = MetaShop(canvas, metaMapTutorial);
            // Opening the shop only activates its panel; the shop's Back button deactivates it
            // again.
            var shopButton = Button("Meta shop", map.transform, () => shop.SetActive(true), "map_meta_shop");
            shopButton.gameObject.AddComponent<MetaButton>();
        }

        // A map button for one level; it unlocks when the level before is complete (the first
        // names itself).
        public static LevelButton LevelButton(Transform parent, string levelScene, string activeAfterLevel, GameObject selector)
        {
            // The button is named after the level scene, with a stars image and a number text as
            // children; all six sprites come from Icon by name.
            var button = Button(levelScene, parent);
            var stars = Image(levelScene + " stars", button.transform);
            Text(levelScene + " number", button.transform);
            var levelButton = button.gameObject.AddComponent<LevelButton>();
            Set(levelButton, "_levelScene", levelScene);
            Set(levelButton, "_activeAfterLevel", activeAfterLevel);
            Set(levelButton, "starsImage", stars);
            Set(levelButton, "_stars0Sprite", Icon("no stars"));
            Set(levelButton, "_stars1Sprite", Icon("1 star"));
            Set(levelButton, "_stars2Sprite", Icon("2 stars"));
            Set(levelButton, "_stars3Sprite", Icon("3 stars"));
            Set(levelButton, "_complitedSprite", Icon("completed"));
            Set(levelButton, "_selectedSprite", Icon("selected"));
            Set(levelButton, "selector", selector);
            return levelButton;
        }

        // The meta shop panel (hidden until its map button opens it): stars become meta money,
        // one item per upgrade line, the upgrade window and its tutorial.
        public static GameObject MetaShop(Transform parent, MetaMapTutorial metaMapTutorial)
        {
            // The panel starts inactive, so nothing in the shop shows until the map button turns
            // it on.
            var panel = Obj("Meta shop panel", parent, false);
            var shop = panel.AddComponent<MetaShop>();
            // The tutorial first: it tops up the meta money before StarCount shows it.
            var tutorialObject = Obj("Meta shop tutorial", panel.transform);
            var tutorial = tutorialObject.AddComponent<MetaShopTutorial>();
            var starCount = Add<TMPro.TextMeshProUGUI>("Meta money", panel.transform).gameObject.AddComponent<StarCount>();
            Set(shop, "_starCount", starCount);

            // Eleven upgrade lines; their order fixes every index used below.
            var titles = new[] { "MEDIC", "DOG", "RESCUER", "FIREMAN", "POLICEMAN", "DOZER", "HELI", "SIGN", "SHIP", "TRUCK", "RANGER" };
            var items = new List<MetaItem>();
            var positions = new List<Transform>();
            for (int i = 0; i < titles.Length; i++)
            {
                // `global::` picks the MetaShop type rather than this MetaShop method; ResNames
                // must hold at least eleven names.
                var itemButton = Button(global::MetaShop.ResNames[i], panel.transform);
                var item = itemButton.gameObject.AddComponent<MetaItem>();
                // Three consecutive upgrade types per item: i = 2 (RESCUER) takes types 6, 7 and
                // 8.
                item.type = (MetaItemType)(3 * i);
                item.type1 = (MetaItemType)(3 * i + 1);
                item.type2 = (MetaItemType)(3 * i + 2);
                Set(item, "_sprites", new[] { Blank, Blank, Blank });
                Set(item, "_outlineSprites", new[] { Blank, Blank, Blank });
                Set(item, "_state0", Blank);
                Set(item, "_state0outline", Blank);
                Set(item, "tutor", tutorial);
                Set(item, "_button", itemButton);
                itemButton.onClick.AddListener(item.OnClick);
                items.Add(item);
                // Each item gets a child transform for the upgrade window; positions[i] belongs to
                // items[i] and titles[i].
                positions.Add(Obj(titles[i] + " window position", itemButton.transform).transform);
            }

            // Off screen, where MoveWindow puts it, until an item is chosen.
            var window = Obj("Upgrade window", panel.transform).transform;
            window.position = Vector3.right * 5000;
            Set(shop, "_window", window);
            Set(shop, "_positions", positions.ToArray());
            Set(shop, "_titles", titles);
            Set(shop, "_title", Text("Upgrade title", window));
            Set(shop, "_name", Text("Upgrade name", window));
            Set(shop, "_desc", Text("Upgrade description", window));
            Set(shop, "_price", Text("Upgrade price", window));
            // 33 prices, 100 × (i % 3 + 1): indices 0, 1, 2 give 100, 200, 300 and index 3 starts
            // again at 100, so each item's three upgrades cost 100, 200 and 300.
            Set(shop, "_prices", Enumerable.Range(0, 3 * titles.Length).Select(i => 100 * (i % 3 + 1)).ToArray());
            Set(shop, "_button", Button("Buy", window, shop.BuyUpgrade, "meta_buy"));
            Button("Close upgrade", window, shop.MoveWindow, "cancel");
            Set(shop, "_items", items.ToArray());
            Set(shop, "tutor", tutorial);
            // Back hides the whole panel; the same button goes to the tutorial twice below.
            var back = Button("Back", panel.transform, () => panel.SetActive(false), "back");

            // The tutorial window starts inactive under the tutorial object; its text has no
            // localization key here.
            var tutorialWindow = Obj("Meta shop tutorial window", tutorialObject.transform, false);
            Set(tutorial, "text", Text("Meta shop tutorial text", tutorialWindow.transform));
            Button("Next", tutorialWindow.transform, tutorial.NextButton, "next");
            Set(tutorial, "window", tutorialWindow);
            // Five arrows, named 1 to 5, all hidden at the start, go to the tutorial in that
            // order.
            var arrows = Enumerable.Range(1, 5).Select(i => Picture("Meta shop arrow " + i, tutorialObject.transform, "arrow").gameObject).ToArray();
            foreach (var shopArrow in arrows)
            {
                shopArrow.SetActive(false);
            }
            Set(tutorial, "arrows", arrows);
            Set(tutorial, "tutorMap", metaMapTutorial);
            // items[2] is the RESCUER item; `as RectTransform` yields null for a transform that is
            // not a RectTransform.
            Set(tutorial, "rescuerTransform", items[2].transform as RectTransform);
            Set(tutorial, "buyWindowTransform", window as RectTransform);
            Set(tutorial, "backButtonTransform", back.transform as RectTransform);
            Set(tutorial, "closeShopButton", back);
            return panel;
        }
    }
}
