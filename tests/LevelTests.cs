/*
 * Plays the host's levels through the Game, Scenes and Engine helpers and checks what the player
 * sees and does: the briefing, dialogs, clicks and context menus, refused tasks, workers' trips,
 * winning with stars, the level menu, bonuses, the tutorial, resource tooltips and achievements.
 * The static helpers at the top are shared with LevelRulesTests. Boot runs a first start to the
 * main menu. Open composes extra objects into a copy of a level scene. Play and CloseBriefing
 * bring a level to the point where it runs. Assertions read scene state directly or through events
 * collected with Listen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using Host;
using Level;
using Level.Bonuses;
using Level.ContextMenu;
using Level.Dialogs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameLevel = Belmera.Game.Level.Level;

namespace Program.Tests
{
    // The jobs of a level, played in the host's level scene.
    public class LevelTests
    {
        /// <summary>
        /// The level component of the open scene, read anew on each access.
        /// </summary>
        internal static GameLevel CurrentLevel => SceneSingleton<GameLevel>.Instance;

        internal static string State(string name) => Game.Find<LevelObject>(name).CurrentStateName;

        /// <summary>
        /// The texts of every active object with this name, in the order Game.Active yields them,
        /// so repeated goal lines can be checked together.
        /// </summary>
        internal static string[] Texts(string name) => Game.Active.Where(go => go.name == name).Select(go => go.GetComponent<TMP_Text>().text).ToArray();

        /// <summary>
        /// Reads the level's own count of the resource, not the persistent store.
        /// </summary>
        internal static float Count(string resource) => CurrentLevel.GetResourceCount(ResourceMarket.GetResourceInGame(resource));

        internal static void Listen<T>(Action<T> listener) => SceneSingleton<EventManager>.Instance.AddEventListener(listener);

        // A serialized field as the inspector shows it.
        internal static T Field<T>(object target, string name)
        {
            // Walks up the base types because GetField with these flags does not return private
            // fields declared on a base class. The first type that declares the name wins; if none
            // does, MissingFieldException is thrown.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Searches Engine.Objects rather than the active scene list, so Scenes-built objects such
        /// as the level config are found by name.
        /// </summary>
        internal static GameObject Built(string name) => Engine.Objects.First(go => go.name == name);

        // The pictures of the context menu's task buttons.
        internal static string[] MenuItems() => Game.Active.Select(go => go.GetComponent<ContextMenuItem>()).Where(item => item != null)
            .Select(item => item.Button.image.sprite.name).ToArray();

        // The host's level (number 1) with more objects composed into its scene, under its own name.
        internal static void Open(string scene, Action extra, int number = 1)
        {
            Engine.RegisterScene(scene, () =>
            {
                // The level is built first, so the extra action can find its objects with Built
                // and change them before the scene opens.
                Scenes.BuildLevel(number);
                extra();
            });
            Game.Open(scene);
        }

        // A first start that runs on to the main menu, so that the managers of the boot are there.
        internal static void Boot()
        {
            Game.Start();
            // At most 1800 steps of 1/60 s, which is 30 simulated seconds, are taken to reach the
            // main menu.
            for (int i = 0; i < 1800 && Game.Scene != "Main"; i++)
            {
                Engine.Step(1f / 60);
            }
        }

        // Opens the level, closes the briefing and, unless asked not to, the first dialog.
        internal static void Play(bool tutorial = false, bool readDialog = true, Action extra = null, int number = 1)
        {
            Boot();
            if (tutorial)
            {
                // The tutorial flag must be in the profile before the level opens.
                Game.Profile.SavePersistentResourceCount("tutorial", 1);
            }
            if (extra == null)
            {
                Game.Open(Scenes.LevelName(number));
            }
            else
            {
                // With extra objects the scene is registered and opened as "Test level", so saved
                // results are kept under that name.
                Open("Test level", extra, number);
            }
            CloseBriefing(readDialog);
        }

        // The level starts when its briefing is closed; the first dialog follows.
        internal static void CloseBriefing(bool readDialog = true)
        {
            // The briefing only shows after a delay (the briefing test finds it hidden at 0.3 s),
            // so 1.1 s pass before Start is clicked; 0.6 s later the first dialog is up.
            Game.Do("wait 1.1", "click Start", "wait 0.6");
            if (readDialog)
            {
                Game.Do("click Continue");
            }
        }

        [Fact]
        public void LevelStartsWithBriefingAndGoals()
        {
            Game.Start();
            Game.Open("Level 1");
            // At 0.3 s the briefing has not appeared yet.
            Game.Run(0.3f);
            Assert.False(CurrentLevel.Started);
            Assert.False(Game.Shown("Briefing panel"));
            // The level starts when the briefing is closed; until then its clock stands still.
            Game.Run(1.5f);
            Assert.False(CurrentLevel.Started);
            Assert.Equal(0, CurrentLevel.CurrentLevelTime);
            Assert.Equal("Level 1", Game.Text("Briefing title"));
            Assert.Equal("Earn coins", Game.Text("Briefing goal text 1"));
            Assert.Equal("Collect debris", Game.Text("Briefing goal text 2"));
            Assert.Equal("1", Game.Text("Level number text"));
            Assert.Equal(new[] { "Earn coins (0 / 10)", "Collect debris (0 / 5)" }, Texts("Goal text"));
            Game.Do("click Start", "wait 0.2");
            Assert.True(CurrentLevel.Started);
            Assert.False(Game.Shown("Briefing panel"));
            // Starting the level adds one to the resource named Briefing.
            Assert.Equal(1, Count("Briefing"));
            Assert.False(Game.Shown("Dialog window"));
            // The first dialog appears only a moment after the start.
            Game.Run(0.4f);
            Assert.Equal("A fire is burning and the road is blocked by rubble. Send the rescuers!", Game.Text("Dialog left text"));
        }

        [Fact]
        public void DialogsPauseTheLevelUntilContinued()
        {
            // Two more dialogs on the coins of the fire: three are queued at once.
            Play(readDialog: false, extra: () =>
            {
                // Both added dialogs share the trigger of the second one, so one event queues
                // three dialogs.
                var dialogs = Field<List<Dialog>>(Built("Level").GetComponent<GameLevel>().LevelConfig, "_dialogs");
                dialogs.Add(Scenes.Value<Dialog>(("_text", "goal_money"), ("nameUnit", "dialog_chief"), ("_trigger", dialogs[1].Trigger)));
                dialogs.Add(Scenes.Value<Dialog>(("_text", "goal_debris"), ("nameUnit", "dialog_chief"), ("_trigger", dialogs[1].Trigger)));
            });
            var shown = new List<(DialogEventType, int)>();
            Listen<DialogEvent>(e => shown.Add((e.EventSubtype, e.Target)));
            Assert.Equal("Chief", Game.Text("Dialog left name"));
            Assert.False(CurrentLevel.Started);
            float time = CurrentLevel.CurrentLevelTime;
            // While the first dialog is open the level is stopped: the clock stands still and a
            // click on the fire sends no rescuer.
            Game.Do("click Fire", "wait 1");
            Assert.Equal(time, CurrentLevel.CurrentLevelTime);
            Assert.Equal("AtBase", State("Rescuer 1"));
            Game.Do("click Continue");
            Assert.False(Game.Shown("Dialog window"));
            Assert.True(CurrentLevel.Started);

            // The coins of the fire fire the second dialog's trigger.
            Game.Do("click Fire", "wait 8");
            Assert.Equal("The fire is out. Now clear the rubble.", Game.Text("Dialog right text"));
            Assert.False(CurrentLevel.Started);
            // Each Continue closes one dialog and shows the next; the event list shows each one's
            // hide right before the next one's show, and the level runs again only after the last.
            Game.Do("click Continue", "click Continue", "click Continue");
            var (show, hide) = (DialogEventType.Show, DialogEventType.Hide);
            Assert.Equal(new[] { (hide, 0), (show, 1), (hide, 1), (show, 2), (hide, 2), (show, 3), (hide, 3) }, shown);
            Assert.False(Game.Shown("Dialog window"));
            Assert.True(CurrentLevel.Started);
        }

        [Fact]
        public void ClickQueuesTheOnlyTaskOrOffersAMenu()
        {
            Play();
            Game.Do("click Fire");
            // Fire has one task, so a click queues it at once and no menu opens.
            Assert.Equal("Run", State("Rescuer 1"));
            Assert.Empty(MenuItems());

            // Demolish is restricted in this level.
            Game.Do("click Rubble");
            // Rubble offers two tasks, so a menu opens; the items are named by their button
            // sprites.
            Assert.Equal(new[] { "Clear rubble", "Dig out victims" }, MenuItems());
            var buttons = Game.Active.Where(go => go.GetComponent<ContextMenuItem>() != null).Select(go => go.transform.localPosition).ToList();
            Assert.NotEqual(buttons[0], buttons[1]);
            Assert.True(Game.Shown("Close menu"));
            // Choosing an item queues it with the next free rescuer and closes the menu.
            Game.Do("click Clear rubble");
            Assert.Equal("Run", State("Rescuer 2"));
            Assert.Empty(MenuItems());
            Assert.False(Game.Shown("Close menu"));

            // The highlight is read from the material's _hl_value: it rises on hover and returns
            // to 0 half a second after leaving.
            float Glow() => Game.Find<SpriteRenderer>("House").material.GetFloat("_hl_value");
            Game.Do("hover House", "wait 0.5");
            Assert.True(Glow() > 0);
            Game.Do("leave House", "wait 0.5");
            Assert.Equal(0, Glow());
        }

        [Fact]
        public void RefusedTasksSayWhy()
        {
            Play();
            var refused = new List<string>();
            int noPath = 0;
            Listen<NoResourceEvent>(e => refused.Add(e.Target.name));
            Listen<ContextMenuEvent>(e =>
            {
                if (e.EventSubtype == ContextMenuEventType.NO_RESOURCE)
                {
                    refused.Add("menu " + e.Target.name);
                }
            });
            Listen<BlockedPathEvent>(e => noPath++);

            // The house is behind a blocked road: a trail of free dots, a cross, then blocked dots.
            Game.Do("click House");
            // The tooltip is checked in the screen dump, since its text object is shared with
            // later messages.
            Assert.Contains("text Tooltip text: There is no way there.", Game.Screen());
            var trail = Game.Find("Blocked path").transform;
            var dots = new List<string>();
            // 240 steps at 1/60 s is 4 seconds; each dot name is recorded once, in the order it
            // first appears, with the clone suffix removed.
            for (int i = 0; i < 240; i++)
            {
                Engine.Step(1f / 60);
                dots.AddRange(Game.Active.Where(go => go.transform.parent == trail).Select(go => go.name.Replace("(Clone)", "")).Distinct().Where(name => !dots.Contains(name)));
            }
            Assert.Equal(new[] { "Free way", "Blocked way start", "Blocked way" }, dots);
            // After 4 s the trail has cleared, one blocked-path event was sent and no rescuer
            // left.
            Assert.DoesNotContain(Game.Active, go => go.transform.parent == trail);
            Assert.Equal(1, noPath);
            Assert.Equal("AtBase", State("Rescuer 1"));

            Game.Do("click Rubble", "click Dig out victims");
            // Digging out costs more money than the level has, so only Money is reported as
            // missing.
            Assert.Equal("Not enough resources.", Game.Text("Tooltip text"));
            Assert.Equal(new[] { "Money" }, refused);
            Assert.Equal("AtBase", State("Rescuer 1"));

            // A click on a target whose worker is still on the way calls the worker back.
            Game.Do("click Clear rubble", "wait 1");
            // One second after the order the rubble has gone to Clearing.
            Assert.Equal("Clearing", State("Rubble"));
            // The second click cancels it: the rubble goes back to Blocked and the rescuer turns
            // back.
            Game.Do("click Rubble");
            Assert.Equal("Blocked", State("Rubble"));
            Assert.Equal("RunToBase", State("Rescuer 1"));

            // In a window the tooltip is still drawn over the fire, on the smaller screen.
            Game.Do("click Menu", "click Options", "set Fullscreen off", "click Close", "click Resume", "click Fire", "click Fire");
            Assert.Equal(1365, UnityEngine.Screen.width);
            Assert.Contains("text Tooltip text: No free workers.", Game.Screen());
            // The refusal adds the worker resource and the menu event for the fire to the earlier
            // Money.
            Assert.Equal(new[] { "Money", "Rescuer", "menu Fire" }, refused);
        }

        [Fact]
        public void WorkersBringTheWorkBackToBase()
        {
            Play();
            // Each free rescuer has its own marker; a worker that leaves hides the marker of the
            // second slot.
            Assert.True(Game.Shown("Free rescuer 1") && Game.Shown("Free rescuer 2"));
            Game.Do("click Fire", "wait 0.1");
            Assert.True(Game.Shown("Free rescuer 1"));
            Assert.False(Game.Shown("Free rescuer 2"));
            Game.Do("wait 2.5");
            Assert.Equal("Work", State("Rescuer 1"));
            var bar = Game.Find<WorkProgress>();
            float progress = bar.GetComponentsInChildren<Image>().Single().fillAmount;
            // After 2.6 s the rescuer is at work and the bar is partly filled, within a loose
            // range.
            Assert.InRange(progress, 0.05f, 0.5f);
            Game.Do("wait 3");
            Assert.Equal("Extinguished", State("Fire"));
            Assert.Equal("RunToBase", State("Rescuer 1"));
            Assert.Null(Game.Find<WorkProgress>());
            // The fire is out, but the goal still reads 0, since the coins are only counted once
            // the rescuer is back at base.
            Assert.Equal("Earn coins (0 / 10)", Texts("Goal text")[0]);
            Game.Do("wait 2.5");
            Assert.Equal("AtBase", State("Rescuer 1"));
            Assert.Equal(Vector3.zero, Game.Find("Rescuer 1").transform.position);
            Assert.True(Game.Shown("Free rescuer 2"));
            Assert.Equal(10, Count("Money"));
            // Arriving adds the 10 coins; the goal text and its GoalComplete animator flag update.
            Assert.Equal("Earn coins (10 / 10)", Texts("Goal text")[0]);
            Assert.True(Game.Active.First(go => go.name == "Goal text").GetComponentInParent<Animator>().GetBool("GoalComplete"));
        }

        [Fact]
        public void AllGoalsWinTheLevelWithStars()
        {
            // The extra objects play the Particles system when the level sends Success.
            Play(extra: () => Scenes.Set(Scenes.Set(Scenes.Add<ParticlePlayerOnLevelEvent>("Sparks"), "_event", LevelEventType.Success),
                "_fireworks", Scenes.Add<ParticleSystem>("Particles")));
            // Achievements off: AchievementCounter shows the win menu itself; a slow win earns 2 stars.
            Settings.AchievementIsOn = false;
            // The 60 s of waiting makes the win take longer than 60 s, which gives 2 stars by the
            // limits in the star test.
            Game.Run(60);
            Game.Do("click Fire", "click Rubble", "click Clear rubble", "wait 7.5");
            // The last coins raise a dialog first, so the win waits for Continue.
            Assert.False(Game.Shown("Win menu panel"));
            Assert.False(Game.Find<ParticleSystem>("Particles").isPlaying);
            Game.Do("click Continue", "wait 1.5");
            Assert.True(Game.Shown("Win menu panel"));
            Assert.Equal("Level complete!", Game.Text("Win title"));
            Assert.True(Game.Shown("Star 1") && Game.Shown("Star 2"));
            Assert.False(Game.Shown("Star 3"));
            Assert.True(Game.Shown("Firework"));
            // After the win the particles play and the result is saved under "Test level".
            Assert.True(Game.Find<ParticleSystem>("Particles").isPlaying);
            var result = Game.Profile.GetLevelResult("Test level");
            Assert.True(result.Complete);
            Assert.Equal((2, 1), (result.StarsCount, result.Chapter));
            Assert.Equal(2, Game.Profile.Stars);

            Game.Restart();
            Assert.Equal(2, Game.Profile.GetLevelResult("Test level").StarsCount);
        }

        [Fact]
        public void LevelMenuPausesResumesAndRestarts()
        {
            Play();
            Game.Do("click Menu", "wait 0.2");
            Assert.True(Game.Shown("Level menu panel"));
            // The menu pauses the level; the clock and its text stand still for 2 s.
            Assert.True(CurrentLevel.Paused);
            float time = CurrentLevel.CurrentLevelTime;
            string clock = Game.Text("Level time");
            Game.Do("wait 2");
            Assert.Equal(time, CurrentLevel.CurrentLevelTime);
            Assert.Equal(clock, Game.Text("Level time"));

            Game.Do("click Options", "wait 0.3");
            Assert.True(Game.Shown("Options window panel"));
            Assert.False(Game.Shown("Level menu panel"));
            Game.Do("click Close", "wait 0.3");
            Assert.True(Game.Shown("Level menu panel"));
            Game.Do("click Resume", "wait 2");
            Assert.False(CurrentLevel.Paused);
            // After Resume and 2 s the clock has moved more than 1 s.
            Assert.True(CurrentLevel.CurrentLevelTime > time + 1);

            // Losing window focus pauses the level and opens the menu; focus is given back before
            // Restart.
            Engine.Focus(false);
            Game.Run(0.2f);
            Assert.True(CurrentLevel.Paused);
            Assert.True(Game.Shown("Level menu panel"));
            Engine.Focus(true);

            Game.Do("click Restart", "wait 1.5");
            Assert.Equal("Level 1", Game.Scene);
            // Restart reopens the same level with the clock near 0 and the briefing shown again.
            Assert.True(CurrentLevel.CurrentLevelTime < 1);
            Assert.True(Game.Shown("Briefing panel"));
        }

        [Fact]
        public void BonusButtonCoolsDownThenSpeedsUpRescuers()
        {
            Boot();
            // The meta upgrade level must be in the profile before the level opens. With it, the
            // first rescuer's multiplier of 1.5 applies at start.
            Game.Profile.SavePersistentResourceCount("MetaRescuer", 1);
            Open("Test level", () => Scenes.Set(Scenes.Add<MetaWorkerSpeedIncrease>("Meta upgrades"), "_rescuer1",
                Scenes.Asset<Belmera.Game.Bonuses.LevelObjectBonuses.Speed.RunnerSpeedBonus>("Rescuer I", ("_multiplier", 1.5f))));
            CloseBriefing();
            var agent = Game.Find<NavGraphAgent>("Rescuer 1");
            Assert.Equal(1.5f, agent.SpeedBonus);

            var button = Game.Find<Button>("Adrenaline");
            var adrenaline = Field<Bonus>(button.GetComponent<BonusButton>(), "_bonus");
            // An empty list of possible bonuses; this handler still counts the Adrenaline
            // activation below.
            var activations = Scenes.Asset<BonusButtonTrigger>("Bonus used", ("_eventType", BonusButtonEventType.BonusActivated), ("_possibleBonuses", new List<Bonus>())).GetHandler();
            int used = 0;
            Listen<TriggerHandlerEvent>(e => used += e.Target == activations ? 1 : 0);
            activations.Start();

            Assert.False(Game.Shown("Overtime"));
            Assert.False(button.interactable);
            // The cooldown is not done at 18 s but is done by 21 s.
            Game.Run(18);
            Assert.False(button.interactable);
            Game.Run(3);
            Assert.True(button.interactable);
            Game.Do("hover Adrenaline");
            Assert.Equal("<b>Adrenaline</b>\nRescuers run twice as fast for 10 seconds.", Game.Text("Tooltip text"));
            Game.Do("leave Adrenaline", "click Adrenaline");
            Assert.False(button.interactable);
            Assert.Equal(1, used);
            // Adrenaline's doubling stacks with the upgrade: 1.5 × 2 = 3. After 10.2 s the speed
            // is back to 1.5.
            Assert.Equal(3f, agent.SpeedBonus);
            Game.Run(10.2f);
            Assert.Equal(1.5f, agent.SpeedBonus);

            // Back to cooling down; a shortened cooldown is ready sooner.
            BonusButton.Decrease(15, adrenaline);
            Game.Run(4);
            Assert.False(button.interactable);
            Game.Run(1.2f);
            Assert.True(button.interactable);

            // A runner boosted inside a portal leaves it at its own speed, not the portal's.
            var runner = Scenes.Obj("Runner");
            runner.AddComponent<Animator>();
            var runnerAgent = runner.AddComponent<NavGraphAgent>();
            var portalable = runner.AddComponent<PortalableUnit>();
            // One short run is needed so the new components are started before Enter.
            Game.Run(0.05f);
            portalable.Enter();
            Assert.Equal(8f, runnerAgent.Speed);
            Game.Do("click Adrenaline");
            portalable.Exit();
            // Inside the portal the speed is 8. After Adrenaline and the exit it is 1, so neither
            // the portal's speed nor the bonus is kept.
            Assert.Equal(1f, runnerAgent.Speed);

            // Dog upgrade level n turns on bonuses n - 1 and n + 1; level 0 none.
            var dogBonuses = Enumerable.Range(0, 3).Select(i => Scenes.Asset<Bonus>("Dog " + i)).ToList();
            var activated = new List<Bonus>();
            Listen<BonusEvent>(e => activated.Add(e.Target));
            // The controller is created inactive so its fields are set before it becomes active;
            // each listed kind is given a list.
            var passive = Scenes.Obj("Passive bonuses", null, false).AddComponent<PassiveBonusController>();
            foreach (var kind in new[] { "boat", "building", "dog", "emergency", "fireman", "heli", "medic", "obstacles", "police", "production", "truck" })
            {
                // Only the dog list holds bonuses, so every activation recorded comes from it.
                Scenes.Set(passive, kind + "Bonuses", kind == "dog" ? dogBonuses : new List<Bonus>());
            }
            passive.gameObject.SetActive(true);
            // With no upgrade saved, turning the controller on activates nothing.
            Assert.Empty(activated);
            passive.gameObject.SetActive(false);
            Game.Profile.SavePersistentResourceCount("DogUpgrade", 1);
            passive.gameObject.SetActive(true);
            // With the upgrade at 1, turning it off and on again activates bonuses 0 and 2 in
            // order.
            Assert.Equal(new[] { dogBonuses[0], dogBonuses[2] }, activated);
        }

        [Fact]
        public void TutorialLeadsToTheFireUntilItIsOut()
        {
            // Level 13 with the tutorial flag set. The extra gate starts in PreInitial with its
            // blocker shown, and switches to Initial only when the tutorial ends.
            Play(tutorial: true, number: 13, extra: () =>
            {
                Scenes.Add<ThereIsStill>("There is still");
                var gate = Scenes.LevelObject("Gate", new Vector3(0, -5, 0), "Initial", new[] { Scenes.State("PreInitial"), Scenes.State("Initial") });
                Scenes.Set(gate.gameObject.AddComponent<InitialState>(), "EmptyCollider", Scenes.Obj("Gate blocker"));
            });
            Assert.False(Game.Shown("There is still"));
            Assert.Equal("PreInitial", State("Gate"));
            Assert.True(Game.Shown("Gate blocker"));
            Game.Run(0.5f);
            Assert.Equal("Click the fire to send a rescuer there.", Game.Text("Tutorial text"));
            // While the tutorial text is shown the time scale is 0, so one second leaves the clock
            // unchanged.
            Assert.Equal(0f, Time.timeScale);
            float time = CurrentLevel.CurrentLevelTime;
            Game.Run(1);
            Assert.Equal(time, CurrentLevel.CurrentLevelTime);

            Game.Do("click Got it", "wait 0.3");
            Assert.False(Game.Shown("Tutorial window"));
            Assert.True(Game.Shown("Tutorial arrow 1"));
            Assert.Equal(1f, Time.timeScale);
            Game.Do("click Rubble");
            // During the tutorial the rubble offers no menu until the fire is out.
            Assert.Empty(MenuItems());
            Game.Do("click Fire", "wait 7.5");
            Assert.False(Game.Shown("Tutorial arrow 1"));
            Game.Do("click Continue", "click Rubble");
            Assert.Equal(new[] { "Clear rubble", "Dig out victims" }, MenuItems());

            // The options turn the tutorial off.
            bool off = false;
            Listen<TutorialChangeEvent>(e => off = e.EventSubtype == TutorialChangeEventType.OFF);
            // Closing the rubble's menu first lets the Menu click reach the level menu.
            Game.Do("click Close menu", "click Menu", "wait 0.2", "click Options", "wait 0.3", "set Tutorial off", "click Close", "wait 0.3");
            Assert.True(off);
            Assert.False(Game.Shown("Tutorial"));
            Assert.True(Game.Shown("There is still"));
            Assert.Equal("Initial", State("Gate"));
            Assert.False(Game.Shown("Gate blocker"));
            // Turning the tutorial off clears its saved flag, hides the tutorial and lets the gate
            // and the "There is still" object continue.
            Assert.Equal(0, Game.Profile.GetPersistentResourceCount("tutorial"));

            // Turned off while its text stops the time: the time runs and the fire takes a task.
            Play(tutorial: true);
            Game.Run(0.5f);
            Assert.Equal(0f, Time.timeScale);
            Game.Do("click Menu", "click Options", "set Tutorial off", "click Close", "wait 0.3", "click Resume", "wait 0.3", "click Fire", "wait 1");
            // Switching the tutorial off restores the time scale, so the click on the fire sends a
            // rescuer.
            Assert.Equal(1f, Time.timeScale);
            Assert.NotEqual("AtBase", State("Rescuer 1"));
        }

        [Fact]
        public void ResourcesAreReadSavedAndConverted()
        {
            Resource coins = null;
            Play(extra: () =>
            {
                // A persistent resource made for this test; its value lives in the persistent
                // store.
                coins = Scenes.Asset<Resource>("Coins", ("_persistent", true));
                var mini = Scenes.Add<ResourceTooltipMini>("Resource tooltip", Scenes.Canvas("Tooltips").transform);
                foreach (var (field, name) in new[] { ("headResourceText", "Resource name"), ("fromText1", "Resource source") })
                {
                    Scenes.Set(mini, field, Scenes.Text(name, mini.transform));
                }
                Scenes.Set(mini, "headResourceImage", Scenes.Image("Resource picture", mini.transform));
                Scenes.Set(mini, "fromImage1", Scenes.Image("Source picture", mini.transform));
                // The clip lasts 60 s, so it is still playing when checked right after the coins
                // come in.
                var coinSound = Scenes.Asset<Belmera.Common.Audio.AudioData>("Coins", ("_clip", AudioClip.Create("coins", 44100 * 60, 1, 44100, false)));
                Scenes.Set(Scenes.Add<ResourcesSoundPlayer>("Resource sounds"), "soundList",
                    new List<ResourceSound> { new ResourceSound { resource = Built("Level").GetComponent<GameLevel>().LevelConfig.Resources.First().Resource, sound = coinSound } });
            });
            var money = ResourceMarket.GetResourceInGame("Money");
            int converted = 0;
            Listen<ResourceValueEvent>(e => converted += e.EventSubtype == ResourceValueEventType.CHANGE ? 1 : 0);
            Game.Do("click Fire", "wait 7.5", "click Continue");
            // GetResource reads the same 10 coins the rescuer brought back.
            Assert.Equal(10, ResourceMarket.GetResource(money));
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name == "coins");
            Assert.True(ResourceMarket.HaveResource(money, 10));
            // Coins start at none, so HaveResource without a count is false.
            Assert.False(ResourceMarket.HaveResource(coins));

            // 10 money become 2 coins: one CHANGE event, money falls to 0 and the persistent Coins
            // read 2.
            Assert.True(ResourceMarket.Convert(money, 10, coins, 2));
            Assert.Equal(1, converted);
            Assert.Equal(0, ResourceMarket.GetResource(money));
            Assert.Equal(2, ResourceMarket.GetPersistentResource("Coins"));
            Assert.True(ResourceMarket.HavePersistentResource("Coins", 2));

            Assert.False(Game.Shown("Resource tooltip"));
            var icon = Scenes.Icon("coin");
            // Showing the tooltip directly; its texts come from the localization keys in the two
            // pairs.
            SceneSingleton<ResourceTooltipMini>.Instance.Show(new SpriteKeyPair { sprite = icon, localizationKey = "goal_money" },
                new SpriteKeyPair { sprite = icon, localizationKey = "dialog_chief" }, Game.Find("Fire").transform);
            Assert.Equal(("Earn coins", "Chief"), (Game.Text("Resource name"), Game.Text("Resource source")));
            Assert.Equal("coin", Game.Find<Image>("Resource picture").sprite.name);
        }

        [Fact]
        public void AchievementsAreCompletedOnceAndShown()
        {
            var completed = new List<Achievements>();
            Action<Achievements> onComplete = completed.Add;
            // The handler is static, so it is taken off in finally to keep it out of later tests.
            AchievementCounter.AchievementCompleteHandler += onComplete;
            try
            {
                Boot();
                // One fire short of 20 and 15 coins short of 100, so one level crosses both.
                Game.Profile.PutOutFiresCount = 19;
                Game.Profile.Money = 85;
                Open("Test level", () =>
                {
                    var popup = Scenes.Add<AchievementPopupWindow>("Achievement popup", Scenes.Canvas("Popups").transform);
                    ((RectTransform)popup.transform).anchoredPosition = new Vector2(-500, 0);
                    Scenes.Set(popup, "icon", Scenes.Image("Popup icon", popup.transform));
                    Scenes.Set(popup, "title", Scenes.Text("Popup title", popup.transform));
                    Scenes.Set(popup, "msgKey", "level_won");
                    // A high speed lets the popup slide from −500 to past −100 within the level's
                    // run.
                    Scenes.Set(popup, "speed", 1000f);
                    Scenes.Set(popup, "sprites", Enum.GetValues(typeof(Achievements)).Cast<Achievements>().Select(a => Scenes.Icon(a.ToString())).ToArray());
                });
                CloseBriefing();
                var popupPosition = (RectTransform)Game.Find("Achievement popup").transform;
                Game.Do("click Fire", "click Rubble", "click Clear rubble", "wait 7.8");
                // The fire makes 20 and completes one achievement at once; the money one waits for
                // the delivery.
                Assert.Equal(new[] { Achievements.achievement_20fire }, completed);
                Assert.True(Game.Profile.IsAchievementComplete("achievement_20fire"));
                Assert.True(popupPosition.anchoredPosition.x > -100);
                Assert.Equal("achievement_20fire", Game.Find<Image>("Popup icon").sprite.name);

                // The whole delivery that wins counts: the level's 15 coins make 100 in all, both
                // achievements show, then the win menu.
                Game.Do("click Continue", "wait 1.3");
                // 85 plus the level's 15 coins is 100, completing the second achievement.
                Assert.Equal(100, Game.Profile.Money);
                Assert.Equal(new[] { Achievements.achievement_20fire, Achievements.achievement_money100 }, completed);
                Assert.Equal("Put out 20 fires", Game.Text("Achievement text"));
                Assert.False(Game.Shown("Win menu panel"));
                // Each achievement text stays about 2 s, then the next shows, and the win menu
                // with three stars comes last.
                Game.Run(2);
                Assert.Equal("Earn 100 coins", Game.Text("Achievement text"));
                Game.Run(2.2f);
                Assert.False(Game.Shown("Achievement"));
                Assert.True(Game.Shown("Win menu panel") && Game.Shown("Star 3"));

                // Once complete, an achievement is not completed again.
                Game.Open("Level 1");
                CloseBriefing();
                Game.Do("click Fire", "wait 7.5");
                // A 21st fire and more coins add no new completions.
                Assert.Equal(21, Game.Profile.PutOutFiresCount);
                Assert.Equal(2, completed.Count);
                Game.Restart();
                // A restart reads the completed state back from the profile.
                Assert.True(Game.Profile.IsAchievementComplete("achievement_money100"));
            }
            finally
            {
                AchievementCounter.AchievementCompleteHandler -= onComplete;
            }
        }
    }
}
