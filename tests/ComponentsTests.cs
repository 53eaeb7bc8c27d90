/*
 * Tests of single level components, each built into the "Component test" level through Open's
 * callback. The callback makes objects with the Scenes helpers, which also write private
 * serialized fields by name (Set) and build serialized values (Value). After opening, a test
 * drives time with Game.Run and Game.Do and checks LevelObject states, resource counts and shown
 * objects through helpers imported from LevelTests. The private helpers give an object timed work,
 * a tag, a trigger zone or an animated walker model. MoveTo teleports an object and runs a short
 * step so its triggers react.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Belmera.Common.Audio;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.AudioComponent;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using EasyButtons;
using Host;
using Level;
using Level.Tutorial;
using UnityEngine;
using Xunit;
using static Program.Tests.LevelTests;
using Object = UnityEngine.Object;

namespace Program.Tests
{
    // The level's components the host's level does not hold, composed into it as a scene would.
    public class ComponentsTests
    {
        /// <summary>
        /// Start must come first; extra runs while the level is built, and the briefing is closed
        /// before the test drives the level.
        /// </summary>
        private static void OpenLevel(Action extra)
        {
            Game.Start();
            Open("Component test", extra);
            CloseBriefing();
        }

        // A state the object's WorkComponent works in by itself, then goes on to next.
        private static LevelObjectState SelfWork(string name, string next = null) =>
            Scenes.Value<LevelObjectState>(("_name", name), ("_selfWork", true), ("_nextState", next));

        /// <summary>
        /// Writes the private _workTime and a single ResourcesForWorker entry pairing state with
        /// resources; with no state and no resources, as for the marauder and the victim, the entry
        /// holds a null state and an empty list. The component is returned so that callers can add
        /// more to its object.
        /// </summary>
        private static WorkComponent Work(GameObject go, float time, string state = null, params ResourceValue[] resources)
        {
            var work = Scenes.Set(go.AddComponent<WorkComponent>(), "_workTime", time);
            return Scenes.Set(work, "_resourcesForWorker", new List<WorkComponent.ResourcesForWorker>
            {
                Scenes.Value<WorkComponent.ResourcesForWorker>(("_state", state), ("_resources", resources.ToList()))
            });
        }

        /// <summary>
        /// A plain object with a tag at a position, used as a point found by that tag.
        /// </summary>
        private static GameObject Tagged(string name, string tag, Vector3 position)
        {
            var go = Scenes.Obj(name);
            go.tag = tag;
            go.transform.position = position;
            return go;
        }

        /// <summary>
        /// A 2 by 2 trigger box centred on position: a zone at (30, 5, 0) takes in x from 29 to 31
        /// and y from 4 to 6, so moving a walker to (30, 5, 0) puts it inside and moving it to (30,
        /// 10, 0) puts it outside.
        /// </summary>
        private static void Zone(string name, string tag, Vector3 position)
        {
            var zone = Tagged(name, tag, position).AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(2, 2);
        }

        // A walker with a collider and an animated model under it.
        private static GameObject Walker(GameObject go, Vector3 position)
        {
            go.transform.position = position;
            go.AddComponent<CircleCollider2D>();
            var model = new GameObject(go.name + " model");
            // Passing false keeps the model's local position at zero, so the model sits on the
            // walker wherever the walker was placed at 610.
            model.transform.SetParent(go.transform, false);
            model.AddComponent<Animator>();
            model.AddComponent<SpriteRenderer>();
            return go;
        }

        private static void MoveTo(string name, Vector3 position)
        {
            // The short run lets the trigger zones see the new position before the test checks
            // animation or visibility.
            Game.Find(name).transform.position = position;
            Game.Run(0.05f);
        }

        /// <summary>
        /// Reads layer 0 of the first Animator in the object or its children, which for a walker is
        /// the model's Animator.
        /// </summary>
        private static bool Playing(GameObject go, string animation) => go.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(animation);

        [Fact]
        public void MarauderRobsAWorkingShopUntilArrested()
        {
            // Kept outside the callback so that the test can later hand this task to the marauder
            // as an arrest.
            Task arrest = null;
            OpenLevel(() =>
            {
                var parts = Scenes.Asset<Resource>("Parts");
                arrest = Scenes.Asset<Task>("Arrest", ("_resultState", "RunToJail"));
                var marauder = Scenes.Prefab("Marauder", go =>
                {
                    // RunToBuilding works by itself for the 1 s set below and then moves on to
                    // Robbery, which offers the Arrest task that leads to RunToJail.
                    Scenes.Set(go.AddComponent<LevelObject>(), "_states", new List<LevelObjectState>
                    {
                        SelfWork("RunToBuilding", "Robbery"), Scenes.State("Robbery", arrest), Scenes.State("RunToJail"), Scenes.State("RunToExit")
                    });
                    Work(go, 1f);
                    go.AddComponent<MarauderComponent>();
                    Walker(go, Vector3.zero).AddComponent<InvisibleMarauder>();
                });
                var hideout = Scenes.LevelObject("Hideout", new Vector3(25, 0, 0), "Idle", new[] { Scenes.State("Idle"), Scenes.State("Pause") });
                var spawner = hideout.gameObject.AddComponent<MarauderSpawner>();
                // The spawner is given the MarauderPoint tag; the point tagged that way below
                // stands at the shop's position (20, 0, 0).
                Scenes.Set(spawner, "waitForBuild", true);
                Scenes.Set(spawner, "marauderPointTag", "MarauderPoint");
                Scenes.Set(spawner, "marauderPrefab", marauder);
                Scenes.Set(spawner, "pauseBeforeSpawn", 0.5f);
                Tagged("Marauder point", "MarauderPoint", new Vector3(20, 0, 0));
                var shop = Scenes.LevelObject("Shop", new Vector3(20, 0, 0), "Working", new[] { SelfWork("Working"), Scenes.State("Robbery") });
                // The shop produces 1 Parts for its work in Working, so Parts only rise while the
                // shop is not robbed.
                Work(shop.gameObject, 1f, "Working", Scenes.Amount(parts, 1));
                // The icon starts hidden; the test expects it to show only during the robbery.
                Scenes.Set(shop.gameObject.AddComponent<BuildingUnderMarauder>(), "icon", Scenes.Obj("Robbery icon", null, false));
                // A water zone away from the shop, used below for the marauder's AtBase animation.
                Zone("River", "Water", new Vector3(30, 5, 0));
            });
            var marauder = Game.Find("Marauder(Clone)");
            // The clone already exists once the level opens, and it starts in RunToBuilding.
            Assert.Equal("RunToBuilding", marauder.GetComponent<LevelObject>().CurrentStateName);
            // 1.5 s covers the 1 s of self-work, so the shop has been switched to Robbery and
            // shows its icon.
            Game.Run(1.5f);
            Assert.Equal("Robbery", State("Shop"));
            Assert.True(Game.Shown("Robbery icon"));
            float parts = Count("Parts");
            // Over 2 s of robbery the shop adds no Parts.
            Game.Run(2);
            Assert.Equal(parts, Count("Parts"));

            // A policeman's arrest: the shop works again.
            SceneSingleton<TaskManager>.Instance.AddTask(marauder.GetComponent<LevelObject>(), arrest);
            // After 1.2 s the arrest has taken effect: the marauder runs to jail, the shop works
            // again, the hideout pauses and the icon is hidden.
            Game.Run(1.2f);
            Assert.Equal("RunToJail", marauder.GetComponent<LevelObject>().CurrentStateName);
            Assert.Equal("Working", State("Shop"));
            Assert.Equal("Pause", State("Hideout"));
            Assert.False(Game.Shown("Robbery icon"));
            // 2.2 s is more than two of the shop's 1 s work cycles, so Parts have risen.
            Game.Run(2.2f);
            Assert.True(Count("Parts") > parts);

            // Inside the water zone the marauder plays AtBase; just outside it, while still
            // running to jail, it plays RunArrest.
            MoveTo("Marauder(Clone)", new Vector3(30, 5, 0));
            Assert.True(Playing(marauder, "AtBase"));
            MoveTo("Marauder(Clone)", new Vector3(30, 10, 0));
            Assert.True(Playing(marauder, "RunArrest"));

            // Once the shop is destroyed, the hideout returns to Idle and the marauder leaves
            // through RunToExit.
            Object.Destroy(Game.Find("Shop"));
            Game.Run(0.05f);
            Assert.Equal("Idle", State("Hideout"));
            Assert.Equal("RunToExit", marauder.GetComponent<LevelObject>().CurrentStateName);
        }

        [Fact]
        public void AnimalStopsProductionAtItsPointOnly()
        {
            // Collects the subtype of each TutorialStealEvent raised after Listen is called.
            var stolen = new List<TutorialStealEventType>();
            OpenLevel(() =>
            {
                Tagged("Animal point", "AnimalPoint", new Vector3(20, 0, 0));
                // Two alike buildings, of which only the farm stands at the AnimalPoint position
                // (20, 0, 0); each produces its own goods.
                foreach (var (name, x) in new[] { ("Farm", 20), ("Barn", 30) })
                {
                    var building = Scenes.LevelObject(name, new Vector3(x, 0, 0), "Working", new[] { SelfWork("Working"), Scenes.State("Stealing") });
                    Work(building.gameObject, 1f, "Working", Scenes.Amount(Scenes.Asset<Resource>(name + " goods"), 1));
                    Scenes.Set(building.gameObject.AddComponent<BuildingUnderAnimal>(), "icon", Scenes.Obj(name + " icon", null, false));
                }
                Walker(Scenes.Obj("Dog"), new Vector3(40, 0, 0)).AddComponent<InvisibleAnimal>();
                Zone("Pond", "Water", new Vector3(40, 5, 0));
            });
            // Listening starts only after the level opens, so the list holds just the events from
            // the calls below.
            Listen<TutorialStealEvent>(e => stolen.Add(e.EventSubtype));
            Game.Run(1);

            // The animal at its point.
            foreach (var building in Object.FindObjectsOfType<BuildingUnderAnimal>())
            {
                // Both buildings get the call, but only the farm at the point reacts: one ANIMAL
                // event, the farm in Stealing with its icon shown, and the barn still Working.
                building.StopProduction("AnimalPoint");
            }
            Assert.Equal(new[] { TutorialStealEventType.ANIMAL }, stolen);
            Assert.Equal(("Stealing", "Working"), (State("Farm"), State("Barn")));
            Assert.True(Game.Shown("Farm icon"));
            Assert.False(Game.Shown("Barn icon"));
            float goods = Count("Farm goods");
            Game.Run(2);
            Assert.Equal(goods, Count("Farm goods"));
            foreach (var building in Object.FindObjectsOfType<BuildingUnderAnimal>())
            {
                // Starting production again returns the farm to Working and hides its icon at
                // once, with no time passing.
                building.StartProduction("AnimalPoint");
            }
            Assert.Equal("Working", State("Farm"));
            Assert.False(Game.Shown("Farm icon"));
            Game.Run(2.2f);
            Assert.True(Count("Farm goods") > goods);

            // The dog plays AtBase in the pond and RunArrest back on dry land.
            MoveTo("Dog", new Vector3(40, 5, 0));
            Assert.True(Playing(Game.Find("Dog"), "AtBase"));
            MoveTo("Dog", new Vector3(40, 0, 0));
            Assert.True(Playing(Game.Find("Dog"), "RunArrest"));
        }

        [Fact]
        public void HazardsStrikeAndZonesHideOrWetHeroes()
        {
            OpenLevel(() =>
            {
                var quake = Scenes.Obj("Aftershock");
                Scenes.Set(quake.AddComponent<LevelSpecialEvent>(), "_period", 30f);
                Scenes.Set(Scenes.Add<SpecialSpawner>("Crack spawner", quake.transform), "_prefab", Scenes.Prefab("Crack", go => { }));
                // The danger region is the square from (4, 4) to (6, 6), a child of the
                // aftershock.
                var region = Scenes.Add<PolygonCollider2D>("Danger zone", quake.transform);
                region.isTrigger = true;
                region.points = new[] { new Vector2(4, 4), new Vector2(6, 4), new Vector2(6, 6), new Vector2(4, 6) };
                var slope = Scenes.LevelObject("Slope", new Vector3(40, 0, 0), "Waiting", new[] { Scenes.State("Waiting"), Scenes.State("Avalanching") });
                // Five crates along x = 41 to 45, which the avalanche replaces with snowed copies.
                var crates = Enumerable.Range(41, 5).Select(x =>
                {
                    var crate = Scenes.Obj("Crate");
                    crate.transform.position = new Vector3(x, 0, 0);
                    return crate;
                }).ToArray();
                Scenes.Set(slope.gameObject.AddComponent<Avalanche>(), "crates", crates);
                Scenes.Set(slope.GetComponent<Avalanche>(), "cratesPrefab", Scenes.Prefab("Snowed crate", go => { }));

                var hiker = Walker(Scenes.Obj("Hiker"), new Vector3(70, 0, 0));
                hiker.AddComponent<HeroInvisibility>();
                hiker.AddComponent<AudioComponent>();
                var swim = hiker.AddComponent<SwimComponent>();
                Scenes.Set(swim, "waterTag", "Water");
                Scenes.Set(swim, "animator", hiker.GetComponentInChildren<Animator>());
                // A 1 s clip (44100 samples at 44100 Hz) set to loop, so the AudioSource's
                // isPlaying stays true for as long as the hiker is in the water.
                Scenes.Set(swim, "audioData", Scenes.Asset<AudioData>("Splash", ("_clip", AudioClip.Create("splash", 44100, 1, 44100, false)), ("_loop", true)));
                Zone("Forest", "Invisibility", new Vector3(50, 0, 0));
                Zone("Lake", "Water", new Vector3(60, 0, 0));
            });
            // Destroys any crack first, so that a crack shown afterwards is one spawned by this
            // press of E.
            void PressE()
            {
                Object.Destroy(Game.Find("Crack(Clone)"));
                Game.Do("wait 0.05", "key E", "wait 0.05");
            }

            // With no rescuer involved, E spawns a crack.
            PressE();
            Assert.True(Game.Shown("Crack(Clone)"));

            // A rescuer on his way into the region is called back.
            Game.Do("click Fire", "wait 1");
            PressE();
            Assert.True(Game.Shown("Crack(Clone)"));
            Assert.Equal("RunToBase", State("Rescuer 1"));
            Assert.Equal("Burning", State("Fire"));

            // A rescuer standing in the region stops it.
            Game.Do("wait 1.1", "click Fire", "wait 2.5");
            Assert.Equal("Work", State("Rescuer 1"));
            PressE();
            Assert.False(Game.Shown("Crack(Clone)"));
            Assert.Equal("Work", State("Rescuer 1"));

            // After 25 s more the fire is out and a crack is shown again.
            Game.Run(25);
            Assert.Equal("Extinguished", State("Fire"));
            Assert.True(Game.Shown("Crack(Clone)"));

            // Avalanching is forced: 0.1 s later the first snowed crate stands at the first
            // crate's (41, 0, 0) while the crates are still shown; after 15 s every crate is
            // hidden, five snowed crates exist and the slope is back to Waiting.
            Game.Find<LevelObject>("Slope").CurrentStateName = "Avalanching";
            Game.Run(0.1f);
            Assert.Equal(new Vector3(41, 0, 0), Game.Find("Snowed crate(Clone)").transform.position);
            Assert.True(Game.Shown("Crate"));
            Game.Run(15);
            Assert.False(Game.Shown("Crate"));
            Assert.Equal(5, Game.Active.Count(go => go.name == "Snowed crate(Clone)"));
            Assert.Equal("Waiting", State("Slope"));

            var hiker = Game.Find("Hiker");
            // The forest hides the hiker's sprite; moving on into the lake shows it again, sets
            // the animator's Water bool and plays the splash, and leaving the water at (70, 0, 0)
            // clears both.
            MoveTo("Hiker", new Vector3(50, 0, 0));
            Assert.False(hiker.GetComponentInChildren<SpriteRenderer>().enabled);
            MoveTo("Hiker", new Vector3(60, 0, 0));
            Assert.True(hiker.GetComponentInChildren<SpriteRenderer>().enabled);
            Assert.True(hiker.GetComponentInChildren<Animator>().GetBool("Water"));
            Assert.True(hiker.GetComponent<AudioSource>().isPlaying);
            MoveTo("Hiker", new Vector3(70, 0, 0));
            Assert.False(hiker.GetComponentInChildren<Animator>().GetBool("Water"));
            Assert.False(hiker.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void HelicopterFliesTheVictimOutAndAirdropsFood()
        {
            OpenLevel(() =>
            {
                // This task is both the victim's evacuation and the task the helicopter component
                // is given for collecting victims.
                var evacuate = Scenes.Asset<Task>("Evacuate", ("_resultState", "Evacuated"));
                Tagged("Helipad", "LandingPoint", new Vector3(-5, 0, 0));
                var helicopter = Scenes.LevelObject("Helicopter", new Vector3(0, 10, 0), "Flying", new[] { Scenes.State("Flying"), Scenes.State("AtBase") });
                Scenes.Set(helicopter.gameObject.AddComponent<HelicopterComponent>(), "collectVictimTask", evacuate);
                // Tagged Victim, and works 1 s on the evacuation.
                var victim = Scenes.LevelObject("Victim on roof", new Vector3(8, 8, 0), "Waiting",
                    new[] { Scenes.State("Waiting", evacuate), Scenes.State("Evacuated"), Scenes.State("RunToBase") });
                victim.gameObject.tag = "Victim";
                Work(victim.gameObject, 1f);

                var plane = Scenes.LevelObject("Supply plane", new Vector3(20, 10, 0), "Flying", new[] { Scenes.State("Flying"), Scenes.State("Idle"), Scenes.State("Working") });
                var airdrop = plane.gameObject.AddComponent<Airdrop>();
                Scenes.Set(airdrop, "spawnPoint", Tagged("Drop zone", "Untagged", new Vector3(20, 0, 0)).transform);
                foreach (var (field, name) in new[] { ("foodPrefab", "Food 10"), ("foodPrefab15", "Food 15"), ("foodPrefab20", "Food 20"), ("foodPrefab25", "Food 25") })
                {
                    Scenes.Set(airdrop, field, Scenes.Prefab(name, go => go.AddComponent<SpawnableObject>()));
                }
            });
            // 1.2 s covers the 1 s of work, so the victim is Evacuated.
            Game.Do("click Victim on roof", "wait 1.2");
            Assert.Equal("Evacuated", State("Victim on roof"));
            // Switching the helicopter to AtBase drops the evacuated victim at the landing point
            // and sends it to RunToBase at once, before any time passes.
            Game.Find<LevelObject>("Helicopter").CurrentStateName = "AtBase";
            Assert.Equal(new Vector3(-5, 0, 0), Game.Find("Victim on roof").transform.position);
            Assert.Equal("RunToBase", State("Victim on roof"));

            // With MetaHeli at 2, Spawn makes the Food 20 prefab at the drop zone's position.
            Game.Profile.SavePersistentResourceCount("MetaHeli", 2);
            Game.Find<Airdrop>("Supply plane").Spawn();
            var food = Game.Find("Food 20(Clone)");
            Assert.Equal(new Vector3(20, 0, 0), food.transform.position);
            Object.Destroy(food);
            // With the food gone, the plane keeps Flying for 0.5 s; once switched to Idle, it is
            // Working 0.3 s later.
            Game.Run(0.5f);
            Assert.Equal("Flying", State("Supply plane"));
            Game.Find<LevelObject>("Supply plane").CurrentStateName = "Idle";
            Game.Run(0.3f);
            Assert.Equal("Working", State("Supply plane"));
        }

        [Fact]
        public void MetaUpgradesRaiseRewards()
        {
            Game.Start();
            // The upgrade levels are saved before the level opens, so the components find them
            // when the level starts.
            foreach (var (upgrade, level) in new[] { ("MetaSign", 2), ("MetaDozer", 3), ("MetaShip", 1), ("MetaTruck", 3) })
            {
                Game.Profile.SavePersistentResourceCount(upgrade, level);
            }
            Open("Component test", () =>
            {
                var scrap = Scenes.Asset<Resource>("Scrap");
                var wreck = Scenes.LevelObject("Wreck", new Vector3(30, 0, 0), "Destroy", new[] { Scenes.State("Destroy") });
                // The wreck's work gives 10 Scrap and the dozer's gives 7; with the saved upgrades
                // the test expects 14 and 25.
                Work(wreck.gameObject, 1f, "Destroy", Scenes.Amount(scrap, 10)).gameObject.AddComponent<MetaDestructionIncrease>();
                var dozer = Scenes.LevelObject("Dozer", new Vector3(35, 0, 0), "Work 2", new[] { Scenes.State("Work 2") });
                Work(dozer.gameObject, 1f, "Work 2", Scenes.Amount(scrap, 7)).gameObject.AddComponent<MetaProductionIncrease_Dozer>();
                Scenes.Add<MetaRewardIncrease>("Meta rewards");
                foreach (var upgrade in new[] { "MetaShip", "MetaSign" })
                {
                    // Created inactive and activated only after _name and _sprites are set, so
                    // MetaSprites starts with both in place; its three children are levels 0 to 2.
                    var sprites = Scenes.Obj(upgrade + " sprites", null, false);
                    Scenes.Set(sprites.AddComponent<MetaSprites>(), "_name", upgrade);
                    Scenes.Set(sprites.GetComponent<MetaSprites>(), "_sprites", Enumerable.Range(0, 3).Select(i => Scenes.Obj(upgrade + " level " + i, sprites.transform)).ToList());
                    sprites.SetActive(true);
                }
            });
            Game.Run(0.1f);
            // Only the child for the saved level stays active: level 1 for MetaShip and level 2
            // for MetaSign.
            Assert.Equal(new[] { "MetaShip level 1", "MetaSign level 2" }, Game.Active.Select(go => go.name).Where(name => name.Contains(" level ")));
            Assert.Equal(14, Game.Find<WorkComponent>("Wreck").GetResourcesForWorker("Destroy").Single().Count);
            Assert.Equal(25, Game.Find<WorkComponent>("Dozer").GetResourcesForWorker("Work 2").Single().Count);

            // One trigger per event type, keyed by its handler so that each event can be mapped
            // back to its type; every handler is started before resources change.
            var handlers = new[] { MetaEventType.META_SHIP_1, MetaEventType.META_TRUCK_1, MetaEventType.META_TRUCK_3 }
                .ToDictionary(type => Scenes.Asset<MetaTrigger>(type.ToString(), ("_eventType", type)).GetHandler(), type => type);
            foreach (var handler in handlers.Keys)
            {
                handler.Start();
            }
            var counted = new List<MetaEventType>();
            Listen<TriggerHandlerEvent>(e =>
            {
                if (handlers.TryGetValue(e.Target, out var type))
                {
                    counted.Add(type);
                }
            });
            // Adds 10 Money and 5 Debris, then runs one 60th of a second: the handlers for
            // META_SHIP_1 and META_TRUCK_3 report, and the one for META_TRUCK_1 does not.
            CurrentLevel.ModifyResourceCount(ResourceMarket.GetResourceInGame("Money"), 10);
            CurrentLevel.ModifyResourceCount(ResourceMarket.GetResourceInGame("Debris"), 5);
            Game.Run(1f / 60);
            Assert.Equal(new[] { MetaEventType.META_SHIP_1, MetaEventType.META_TRUCK_3 }, counted);
        }

        [Fact]
        public void ObjectHelpersSwitchCancelAndArrangeObjects()
        {
            // The game's own localization file with one key added; "\\n" writes a backslash and an
            // n into the file, which the sign shows as a line break.
            string texts = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Program_Data", "StreamingAssets", "localization.txt"));
            Game.Start(("Program_Data/StreamingAssets/localization.txt", texts + "\ntwo_lines=Fire\\nWater\n"));
            Open("Component test", () =>
            {
                var crossing = Built("Crossing").GetComponent<NavGraphPoint>();
                var turnOff = Scenes.Asset<Task>("Turn off", ("_resultState", "Off"));
                var lamp = Scenes.LevelObject("Lamp", new Vector3(6, 2, 0), "Lit", new[] { Scenes.State("Lit"), Scenes.State("Dark") });
                // The generator stands at the level's Crossing point and offers Turn off; through
                // SwitcherComponent, turning it off sets the lamp to Dark.
                var generator = Scenes.Target("Generator", crossing, 0.5f, "On", new[] { Scenes.State("On", turnOff), Scenes.State("Off") });
                var switcher = generator.gameObject.AddComponent<SwitcherComponent>();
                Scenes.Set(switcher, "turnOff", turnOff);
                Scenes.Set(switcher, "targetObject", lamp);
                Scenes.Set(switcher, "state", "Dark");
                var lever = Scenes.Obj("Lever");
                lever.AddComponent<BoxCollider2D>();
                // A click on the lever sets the lamp back to Lit and disables the lever's
                // collider.
                Scenes.Set(Scenes.Set(Scenes.Set(lever.AddComponent<ClickObject>(), "task", turnOff), "targetObject", lamp), "state", "Lit");
                // CancelTask reacts to the fire's Burning state, which the last check of this test
                // relies on.
                Scenes.Set(Built("Fire").AddComponent<CancelTask>(), "state", "Burning");

                // Still picture has no Animator, and the test expects its RandomizedAnimationStart
                // to be gone once the briefing closes.
                Scenes.Add<RandomizedAnimationStart>("Still picture");
                // NonCollectorObject leaves its object hidden.
                Scenes.Add<NonCollectorObject>("Collector");
                var row = Scenes.Obj("Row");
                foreach (var name in new[] { "A", "B", "C" })
                {
                    Scenes.Obj(name, row.transform);
                }
                // UpIndex moves B one place later, giving ACB, and DownIndex moves it one place
                // earlier, back to ABC, with a short run between the two.
                Built("B").AddComponent<SiblingIndex>();
                Scenes.Text("Sign", Scenes.Canvas("Signs").transform, "two_lines");
            });
            CloseBriefing();
            Assert.Equal("Fire\nWater", Game.Text("Sign"));
            Assert.Null(Game.Find<RandomizedAnimationStart>("Still picture"));
            Assert.False(Game.Shown("Collector"));

            // The names of the row's first three children in order, such as "ABC".
            string Row() => string.Concat(Enumerable.Range(0, 3).Select(i => Game.Find("Row").transform.GetChild(i).name));
            Game.Find<SiblingIndex>("B").UpIndex();
            Assert.Equal("ACB", Row());
            Game.Run(0.05f);
            Game.Find<SiblingIndex>("B").DownIndex();
            Assert.Equal("ABC", Row());

            // 0.7 s covers turning the generator off, which switches the lamp to Dark.
            Game.Do("click Generator", "wait 0.7");
            Assert.Equal(("Off", "Dark"), (State("Generator"), State("Lamp")));
            Game.Do("click Lever");
            Assert.Equal("Lit", State("Lamp"));
            Assert.False(Game.Find<Collider2D>("Lever").enabled);

            // The fire flares up again while its rescuer is on the way.
            Game.Do("click Fire", "wait 0.5");
            // Forcing Burning while the rescuer is on his way makes CancelTask drop his task: he
            // turns back to RunToBase and the fire has no current task.
            Game.Find<LevelObject>("Fire").CurrentStateName = "Burning";
            Assert.Equal("RunToBase", State("Rescuer 1"));
            Assert.Null(Game.Find<WorkComponent>("Fire").CurrentTask);
        }

        [Fact]
        public void RenderedUnitsShowTheirModelsThroughFreeCameras()
        {
            OpenLevel(() =>
            {
                // The model is a Body with an Animator, a Rotator and a Stated3DObject, which
                // shows its Tool child only in the state chosen from Idle and Work by mask 2.
                var model = Scenes.Prefab("Model", go =>
                {
                    var body = new GameObject("Body");
                    body.transform.SetParent(go.transform, false);
                    body.AddComponent<Animator>();
                    body.AddComponent<Rotator>();
                    body.AddComponent<Stated3DObjectsGroup>();
                    var tool = new GameObject("Tool");
                    tool.transform.SetParent(body.transform, false);
                    var stated = body.AddComponent<Stated3DObject>();
                    Scenes.Set(stated, "_targetObjects", new List<GameObject> { tool });
                    Scenes.Set(stated, "states", new[] { "Idle", "Work" });
                    Scenes.Set(stated, "mask", 2);
                });
                // A state whose animator state carries the state's own name.
                LevelObjectState Animated(string name) => Scenes.Value<LevelObjectState>(("_name", name), ("_animatorStateName", name));
                foreach (var name in new[] { "Medic", "Dog" })
                {
                    var unit = Scenes.LevelObject(name, new Vector3(2, 2, 0), "Idle", new[] { Animated("Idle"), Animated("Work") });
                    var sprite = Scenes.Add<SpriteRenderer>(name + " view");
                    // The view starts clear; the test expects RenderedUnit to make it white once
                    // the unit has a camera.
                    sprite.color = Color.clear;
                    var rendered = sprite.gameObject.AddComponent<RenderedUnit>();
                    Scenes.Set(rendered, "sprite", sprite);
                    Scenes.Set(rendered, "prefab", model);
                    Scenes.Set(rendered, "levelObject", unit);
                }
            });
            // The medic takes RendererCamera 1 and the dog takes 2, while 3 stays free. Each
            // view's material shows its camera's target texture, the model instance sits two
            // levels below the camera, and the model's Rotator and group are bound to the unit.
            foreach (var (name, camera) in new[] { ("Medic", "RendererCamera 1"), ("Dog", "RendererCamera 2") })
            {
                var view = Game.Find<SpriteRenderer>(name + " view");
                var cameraObject = Game.Find(camera);
                Assert.Equal(Color.white, view.color);
                Assert.Same(cameraObject.GetComponentInChildren<Camera>().targetTexture, view.material.GetTexture("RenTexture2D"));
                Assert.False(cameraObject.GetComponent<RendererCamera>().IsFree);
                var animator = view.GetComponent<RenderedUnit>().Animator3D;
                Assert.Same(cameraObject.transform, animator.transform.parent.parent);
                Assert.Same(Game.Find<LevelObject>(name), Field<LevelObject>(animator.GetComponent<Rotator>(), "levelObject"));
                Assert.Same(Game.Find<LevelObject>(name), Field<LevelObject>(animator.GetComponent<Stated3DObjectsGroup>(), "_levelObject"));
            }
            Assert.True(Game.Find<RendererCamera>("RendererCamera 3").IsFree);

            // The tool is out in the state its mask chooses (the second, Work).
            var tool = Field<List<GameObject>>(Game.Find<RenderedUnit>("Medic view").Animator3D.GetComponent<Stated3DObject>(), "_targetObjects")[0];
            Assert.False(tool.activeSelf);
            // The tool follows the unit's state change at once, with no time passing.
            Game.Find<LevelObject>("Medic").CurrentStateName = "Work";
            Assert.True(tool.activeSelf);
        }

        [Fact]
        public void TweenSamplesAnimateAndTheButtonGreets()
        {
            // A scene of its own holding the tween samples and the button example, instead of the
            // Component test level.
            Engine.RegisterScene("Tween samples", () =>
            {
                var basics = Scenes.Add<Basics>("Basics");
                basics.cubeA = Scenes.Obj("Cube A").transform;
                basics.cubeB = Scenes.Obj("Cube B").transform;
                basics.cubeB.position = new Vector3(1, 0, 0);
                Scenes.Add<Sequences>("Sequences").target = Scenes.Obj("Cube C").transform;
                Scenes.Add<CustomEditorButtonsExample>("Buttons example");
            });
            Game.Start();
            Game.Open("Tween samples");
            // Passes when the two vectors are within 0.1 of each other, and names both in the
            // failure message.
            void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.1f, $"{actual} is not {expected}");
            // After 1 s, cube A is at (-2, 2, 0) and cube B, which started at (1, 0, 0), is at
            // (-1, 2, 0); after 4 s in all, cube C is back at the origin at unit scale.
            Game.Run(1);
            Near(new Vector3(-2, 2, 0), Game.Find("Cube A").transform.position);
            Near(new Vector3(-1, 2, 0), Game.Find("Cube B").transform.position);
            Game.Run(1);
            Near(Vector3.zero, Game.Find("Cube A").transform.position);
            var cube = Game.Find("Cube C").transform;
            Near(new Vector3(4, 2, 0), cube.position);
            Near(new Vector3(0, 135, 0), cube.eulerAngles);
            Near(new Vector3(1, 0.2f, 1), cube.localScale);
            Game.Run(2);
            Near(Vector3.zero, cube.position);
            Near(Vector3.one, cube.localScale);

            // Reflection finds the one non-public instance method carrying ButtonAttribute, so the
            // test can check the button's name and call it.
            var button = typeof(CustomEditorButtonsExample).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Single(method => method.GetCustomAttribute<ButtonAttribute>() != null);
            Assert.Equal("Custom Editor Example", button.GetCustomAttribute<ButtonAttribute>().Name);
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is redirected to capture the greeting and put back in finally, so a
            // failing call still leaves the console as it was.
            Console.SetOut(output);
            try
            {
                button.Invoke(Game.Find<CustomEditorButtonsExample>("Buttons example"), null);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("Hello from custom editor", output.ToString().Trim());
        }
    }
}
