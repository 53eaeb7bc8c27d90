using System;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Audio;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Tags;
using Level;
using Level.Bonuses;
using Level.ContextMenu;
using Level.Dialogs;
using Level.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public const string BaseTag = "SAR Base";

        // A scriptable asset with its serialized fields, named as its file would be.
        public static T Asset<T>(string name, params (string Field, object Value)[] fields) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            foreach (var (field, value) in fields)
            {
                Set(asset, field, value);
            }
            return asset;
        }

        // A serializable value (no Unity object) with its serialized fields.
        public static T Value<T>(params (string Field, object Value)[] fields) where T : new()
        {
            var value = new T();
            foreach (var (field, fieldValue) in fields)
            {
                Set(value, field, fieldValue);
            }
            return value;
        }

        public static ResourceValue Amount(Resource resource, float count) => new ResourceValue { Resource = resource, Count = count };

        // A prefab (an asset outside the scene) for instantiating and caching.
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            return Engine.Prefab(() =>
            {
                var go = new GameObject(name, typeof(RectTransform));
                build(go);
                return go;
            });
        }

        // One small level: two rescuers at the base, a fire, rubble and a house cut off by a
        // blocked road; the goals are the coins and debris the work brings back.
        public static void BuildLevel(int number)
        {
            var sound = Asset<AudioData>("Click");
            var money = Asset<Resource>("Money");
            var debris = Asset<Resource>("Debris");
            var briefingRead = Asset<Resource>("Briefing");
            var rescuer = Asset<WorkerResource>("Rescuer");
            TaskCost Cost(Resource resource, float count) => Value<TaskCost>(("_resource", resource), ("_resourceCount", count));
            var extinguish = Asset<Task>("Extinguish", ("_costs", new List<TaskCost> { Cost(rescuer, 1) }), ("_resultState", "Extinguished"));
            var clear = Asset<Task>("Clear rubble", ("_costs", new List<TaskCost> { Cost(rescuer, 1) }), ("_resultState", "Cleared"), ("_workState", "Clearing"));
            var digOut = Asset<Task>("Dig out victims", ("_costs", new List<TaskCost> { Cost(rescuer, 2), Cost(money, 20) }), ("_resultState", "Cleared"));
            var demolish = Asset<Task>("Demolish", ("_costs", new List<TaskCost> { Cost(rescuer, 1) }), ("_resultState", "Cleared"));
            var adrenaline = Asset<RunnerSpeedBonus>("Adrenaline", ("_duration", 10f), ("_multiplier", 2f));
            var overtime = Asset<Bonus>("Overtime", ("_duration", 10f));

            LevelGoal Goal(string key, Resource resource, float count) => Value<LevelGoal>(("_goalDescription", key),
                ("_trigger", Asset<ResourceValueTrigger>(resource.name + " goal", ("_resource", resource), ("_resourceCount", count))));
            var config = Asset<EmergencyCrewLevelConfig>("Level " + number + " config",
                ("_resources", new List<ResourceValue> { Amount(money, 0), Amount(debris, 0), Amount(briefingRead, 0) }),
                ("_restrictedTasks", new List<Task> { demolish }),
                ("_levelStartTrigger", Asset<ResourceValueTrigger>("Briefing read", ("_resource", briefingRead), ("_resourceCount", 1f))),
                ("_levelPrefixKey", "level"),
                ("_levelNum", number.ToString()),
                ("_threeStarsTime", 60f),
                ("_twoStarsTime", 120f),
                ("_oneStarTime", 180f),
                ("_winConditions", new List<LevelGoal> { Goal("goal_money", money, 10), Goal("goal_debris", debris, 5) }),
                ("_restrictedBonuses", new[] { overtime }),
                ("_dialogs", new List<Dialog>
                {
                    Value<Dialog>(("_text", "dialog_start"), ("nameUnit", "dialog_chief")),
                    Value<Dialog>(("_text", "dialog_fire_out"), ("nameUnit", "dialog_chief"), ("_position", Position.Right),
                        ("_trigger", Asset<ResourceValueTrigger>("Fire out", ("_resource", money), ("_resourceCount", 10f))))
                }),
                ("_tutorials", new List<Level.Tutorial.Tutorial>
                {
                    Value<Level.Tutorial.Tutorial>(("_text", "tutorial_fire"), ("_restrictedTasks", new[] { extinguish }), ("_prohibitedTasks", new Task[0]),
                        ("_tagCollection", Value<TagCollection>(("_tags", new List<string> { "Fire" }))),
                        ("_trigger", Asset<DialogTrigger>("First dialog read", ("_eventType", DialogEventType.Hide), ("_dialogIndex", 0))))
                }),
                ("_setting", Setting.Setting1),
                ("_chapter", 1));

            var camera = Add<Camera>("Main Camera");
            camera.gameObject.tag = "MainCamera";
            camera.transform.position = new Vector3(7.5f, 2.5f, -10);
            Add<SceneLoader>("Scene loader");

            var graph = Obj("NavGraph");
            NavGraphPoint Point(string name, float x, float y)
            {
                var point = Add<NavGraphPoint>(name, graph.transform);
                point.transform.position = new Vector3(x, y, 0);
                return point;
            }
            var basePoint = Point("Base point", 0, 0);
            var crossing = Point("Crossing", 5, 0);
            var firePoint = Point("Fire point", 5, 5);
            var rubblePoint = Point("Rubble point", 10, 0);
            var housePoint = Point("House point", 15, 0);
            NavGraphEdge Edge(NavGraphPoint from, NavGraphPoint to, bool blocked = false) =>
                Value<NavGraphEdge>(("_from", from), ("_to", to), ("_blocked", blocked));
            Set(graph.AddComponent<NavGraph>(), "_edges", new List<NavGraphEdge>
            {
                Edge(basePoint, crossing), Edge(crossing, firePoint), Edge(crossing, rubblePoint), Edge(rubblePoint, housePoint, true)
            });
            basePoint.gameObject.tag = BaseTag;

            var level = Obj("Level").AddComponent<EmergencyCrewLevel>();
            Set(level, "_levelConfig", config);
            level.gameObject.AddComponent<TaskManager>();

            for (int i = 1; i <= 2; i++)
            {
                var worker = LevelObject("Rescuer " + i, basePoint.transform.position, "AtBase",
                    new[] { "AtBase", "Run", "Work", "RunToBase" }.Select(state => State(state)).ToArray());
                worker.gameObject.tag = "Emergency Worker";
                Set(worker.gameObject.AddComponent<WorkerComponent>(), "_workerResource", rescuer);
                Set(worker.GetComponent<WorkerComponent>(), "_basePoint", basePoint);
                worker.gameObject.AddComponent<RunnerComponent>();
                Set(worker.gameObject.AddComponent<NavGraphAgent>(), "_speed", 5f);
            }
            var fire = Target("Fire", firePoint, 3f, "Burning", new[] { State("Burning", extinguish), State("Extinguished") }, Amount(money, 10));
            Set(fire, "_tagCollection", Value<TagCollection>(("_tags", new List<string> { "Fire" })));
            // A second work spot: while the fire's spot is taken, a click is refused for want of workers, not of a way.
            Set(fire.GetComponent<WorkComponent>(), "_waypoints", new List<WorkWaypoint> { Value<WorkWaypoint>(("_point", firePoint)), Value<WorkWaypoint>(("_point", firePoint)) });
            var rubble = Target("Rubble", rubblePoint, 4f, "Blocked", new[] { State("Blocked", clear, digOut, demolish), State("Clearing"), State("Cleared") });
            // "Clear rubble" holds the rubble "Clearing" (no tasks: a click calls the rescuer back) and works there.
            Set(rubble.GetComponent<WorkComponent>(), "_resourcesForWorker", new[] { "Blocked", "Clearing" }.Select(state => Value<WorkComponent.ResourcesForWorker>(
                ("_state", state), ("_resources", new List<ResourceValue> { Amount(debris, 5), Amount(money, 5) }))).ToList());
            Target("House", housePoint, 4f, "Collapsed", new[] { State("Collapsed", clear), State("Cleared") }, Amount(debris, 5));

            var canvas = Canvas().transform;
            BlackRect(canvas);
            Set(basePoint.gameObject.AddComponent<AvailableWorkerController>(), "views",
                Enumerable.Range(1, 2).Select(i => Picture("Free rescuer " + i, canvas, "rescuer").gameObject).ToList());
            LevelUI(canvas, sound, new[] { extinguish, clear, digOut, demolish }, adrenaline, overtime, briefingRead);
        }

        public static LevelObjectState State(string name, params Task[] tasks) =>
            Value<LevelObjectState>(("_name", name), ("_tasks", tasks.ToList()));

        public static LevelObject LevelObject(string name, Vector3 position, string initialState, LevelObjectState[] states)
        {
            var levelObject = Add<LevelObject>(name);
            levelObject.transform.position = position;
            levelObject.gameObject.AddComponent<CircleCollider2D>();
            Set(levelObject, "_initialState", initialState);
            Set(levelObject, "_states", states.ToList());
            return levelObject;
        }

        // A level object that workers work on at one graph point; the work in its first state
        // gives the resources.
        public static LevelObject Target(string name, NavGraphPoint point, float workTime, string initialState, LevelObjectState[] states, params ResourceValue[] resources)
        {
            var target = LevelObject(name, point.transform.position, initialState, states);
            var work = target.gameObject.AddComponent<WorkComponent>();
            Set(work, "_workTime", workTime);
            Set(work, "_waypoints", new List<WorkWaypoint> { Value<WorkWaypoint>(("_point", point)) });
            Set(work, "_resourcesForWorker", new List<WorkComponent.ResourcesForWorker>
            {
                Value<WorkComponent.ResourcesForWorker>(("_state", initialState), ("_resources", resources.ToList()))
            });
            target.gameObject.AddComponent<SpriteRenderer>();
            Set(target.gameObject.AddComponent<Highlight>(), "_highlightMaterial", new Material((Shader)null) { name = "Highlight" });
            return target;
        }

        // The level's interface: tooltip, blocked path trail, context menu, tutorial, dialogs,
        // briefing, goals, bonuses, menu, timer, progress bars, achievements and the win menu.
        public static void LevelUI(Transform canvas, AudioData sound, Task[] tasks, Bonus bonus, Bonus restrictedBonus, Resource briefingRead)
        {
            var tooltip = Add<Tooltip>("Tooltip", canvas);
            var tooltipPanel = Obj("Tooltip panel", tooltip.transform);
            Set(tooltip, "_panel", tooltipPanel);
            Set(tooltip, "_text", Text("Tooltip text", tooltipPanel.transform));

            var blockedPath = Add<BlockedPathDrawer>("Blocked path", canvas);
            GameObject Dot(string name) => Prefab(name, go =>
            {
                go.AddComponent<CachablePrefab>();
                go.AddComponent<Image>().sprite = Icon("dot");
            });
            Set(blockedPath, "_blockedIcon", Dot("Blocked way"));
            Set(blockedPath, "_crossIcon", Dot("Blocked way start"));
            Set(blockedPath, "_freeIcon", Dot("Free way"));

            var contextMenu = Add<ContextMenu>("Context menu", canvas);
            Set(contextMenu, "offsets", new[] { 50f, 50f, 50f, 50f });
            // Each task's button shows an icon named after the task.
            Set(contextMenu, "contextMenuButtons", tasks.Select(task =>
            {
                var icon = Icon(task.name);
                return new ContextMenuButton { tasks = new List<Task> { task }, hover = icon, normal = icon, pressed = icon };
            }).ToList());
            Set(contextMenu, "_baseTag", BaseTag);
            Set(contextMenu, "TaskUnavailableSound", sound);
            Set(contextMenu, "_levelObjectClick", sound);
            Set(contextMenu, "_contextMenuItemPrefab", Prefab("Task button", go =>
            {
                go.AddComponent<CachablePrefab>();
                go.AddComponent<Button>().image = go.AddComponent<Image>();
                go.AddComponent<ContextMenuItem>();
                var label = new GameObject("Task label", typeof(RectTransform));
                label.transform.SetParent(go.transform, false);
                label.AddComponent<TextMeshProUGUI>();
            }));
            var buttons = Obj("Task buttons", contextMenu.transform);
            buttons.AddComponent<CircleLayoutGroup>();
            Set(contextMenu, "_buttonsContainer", buttons.transform);
            var exit = Button("Close menu", contextMenu.transform, contextMenu.Clear);
            exit.gameObject.SetActive(false);
            Set(contextMenu, "exitButton", exit.gameObject);

            var tutorial = Add<TutorialUI>("Tutorial", canvas);
            var tutorialWindow = Obj("Tutorial window", tutorial.transform);
            tutorialWindow.AddComponent<Animator>();
            Set(tutorial, "_window", tutorialWindow.transform);
            Set(tutorial, "image", Image("Tutorial image", tutorialWindow.transform));
            Set(tutorial, "_text", Text("Tutorial text", tutorialWindow.transform));
            Button("Got it", tutorialWindow.transform, tutorial.Show, "ok");
            Set(tutorial, "_arrows", Enumerable.Range(1, 3).Select(i => (RectTransform)Image("Tutorial arrow " + i, tutorial.transform).transform).ToArray());
            Set(tutorial, "_sound", sound);

            var dialogs = Add<DialogsUI>("Dialogs", canvas);
            var dialogWindow = Obj("Dialog window", dialogs.transform);
            var images = new List<Image>();
            var texts = new List<TextMeshProUGUI>();
            var names = new List<TextMeshProUGUI>();
            foreach (var side in new[] { "left", "right" })
            {
                var head = Image("Dialog " + side, dialogWindow.transform);
                head.gameObject.AddComponent<SiblingIndex>();
                head.gameObject.AddComponent<Animator>();
                images.Add(head);
                names.Add(Text("Dialog " + side + " name", head.transform));
                texts.Add(Text("Dialog " + side + " text", head.transform));
            }
            Button("Continue", dialogWindow.transform, dialogs.Hide, "dialog_continue");
            Set(dialogs, "_dialogImages", images);
            Set(dialogs, "_dialogTexts", texts);
            Set(dialogs, "_dialogNameUnit", names);
            Set(dialogs, "_window", dialogWindow);
            Set(dialogs, "_sound", sound);

            var briefing = Window<Briefing>("Briefing", canvas, out var briefingPanel);
            Set(briefing, "title", Text("Briefing title", briefingPanel));
            Set(briefing, "goals", Enumerable.Range(1, 2).Select(i =>
            {
                var goal = Obj("Briefing goal " + i, briefingPanel, false).AddComponent<BriefingGoal>();
                Set(goal, "text", Text("Briefing goal text " + i, goal.transform));
                return goal;
            }).ToArray());
            Set(briefing, "levelImage", Image("Briefing picture", briefingPanel));
            Set(briefing, "levelSprites", Enumerable.Repeat(Blank, Enum.GetValues(typeof(Setting)).Length).ToArray());
            Set(briefing, "briefingResource", briefingRead);
            Button("Start", briefingPanel, briefing.Close, "briefing_start");

            var goals = Add<LevelGoalsContainer>("Goals", canvas);
            Set(goals, "_levelGoal", Prefab("Goal", go =>
            {
                go.AddComponent<CachablePrefab>();
                go.AddComponent<Animator>();
                Set(go.AddComponent<LevelGoalUI>(), "_completeSound", sound);
                var text = new GameObject("Goal text", typeof(RectTransform));
                text.transform.SetParent(go.transform, false);
                text.AddComponent<TextMeshProUGUI>();
            }));
            Set(goals, "_container", goals.transform);

            BonusButton(canvas, "Adrenaline", bonus, 20f, sound);
            BonusButton(canvas, "Overtime", restrictedBonus, 20f, sound);

            var levelNumber = Add<LevelNumberText>("Level number", canvas);
            Set(levelNumber, "_number", Text("Level number text", levelNumber.transform));
            var timer = Add<LevelTimer>("Level timer", canvas);
            Set(timer, "_text", Text("Level time", timer.transform));

            var levelMenu = Window<LevelMenu>("Level menu", canvas, out var menuPanel);
            Button("Menu", canvas, levelMenu.Show, "level_menu");
            Text("Level menu title", menuPanel, "level_menu");
            Button("Resume", menuPanel, levelMenu.Close, "level_resume");
            Button("Options", menuPanel, levelMenu.Options, "menu_options");
            Button("Restart", menuPanel, levelMenu.Restart, "level_restart");
            Set(levelMenu, "_optionsWindow", OptionsWindow(canvas));

            var progress = Add<ProgressDrawer>("Progress bars", canvas);
            Set(progress, "progressPrefab", Prefab("Progress bar", go =>
            {
                var bar = new GameObject("Progress", typeof(RectTransform));
                bar.transform.SetParent(go.transform, false);
                Set(go.AddComponent<WorkProgress>(), "_bar", bar.AddComponent<Image>());
            }));

            var fireworks = Add<Fireworks>("Fireworks", canvas);
            Obj("Firework", fireworks.transform);
            Set(fireworks, "_fireworksSound", sound);
            Set(fireworks, "_dialogs", dialogs);

            var winMenu = Window<WinMenu>("Win menu", canvas, out var winPanel);
            Text("Win title", winPanel, "level_won");
            Set(winMenu, "_stars", Enumerable.Range(1, 3).Select(i => Picture("Star " + i, winPanel, "star").gameObject).ToArray());
            Button("To map", winPanel, winMenu.ToMap, "level_to_map");

            var counter = Add<AchievementCounter>("Achievements", canvas);
            foreach (var list in new[] { "putOutFiresTasks", "arrestMarauderTasks", "getOutRubbleVictimsTasks", "rescueVictimsFromWaterTasks",
                         "buildManufactureBuildingsTasks", "level10epicTasks", "animalsTasks" })
            {
                Set(counter, list, new List<Task>());
            }
            Set(counter, "putOutFiresTasks", tasks.Take(1).ToList());
            Set(counter, "getOutRubbleVictimsTasks", tasks.Skip(2).Take(1).ToList());
            var achievementWindows = counter.gameObject.AddComponent<AchievementWindowsController>();
            var achievementWindow = Obj("Achievement", counter.transform, false);
            Set(achievementWindows, "_window", achievementWindow);
            Set(achievementWindows, "_icon", Image("Achievement icon", achievementWindow.transform));
            Set(achievementWindows, "_description", Text("Achievement text", achievementWindow.transform));
            Set(achievementWindows, "_sprites", Enumerable.Repeat(Blank, Enum.GetValues(typeof(Achievements)).Length).ToArray());
            Set(achievementWindows, "_winMenu", winMenu);
        }

        public static BonusButton BonusButton(Transform canvas, string name, Bonus bonus, float cooldown, AudioData sound)
        {
            var button = Button(name, canvas);
            var bonusButton = button.gameObject.AddComponent<BonusButton>();
            button.onClick.AddListener(bonusButton.Activate);
            Set(bonusButton, "_backgroundImage", button.image);
            Set(bonusButton, "_image", Image(name + " cooldown", button.transform));
            Set(bonusButton, "_button", button);
            Set(bonusButton, "_cooldown", cooldown);
            Set(bonusButton, "_bonus", bonus);
            foreach (var field in new[] { "_activateSound", "_readySound", "_deactivateSound" })
            {
                Set(bonusButton, field, sound);
            }
            foreach (var field in new[] { "_normalSprite", "_activeSprite", "_disabledSprite" })
            {
                Set(bonusButton, field, Blank);
            }
            Set(bonusButton, "_titleKey", "bonus_" + name.ToLowerInvariant());
            Set(bonusButton, "_descriptionKey", "bonus_" + name.ToLowerInvariant() + "_descr");
            return bonusButton;
        }
    }
}
