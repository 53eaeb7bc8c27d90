/*
 * Drives the host's level scenes through the shared Game, Scenes and Engine helpers and checks the
 * rules beneath a level's jobs. The rules are star counts against the level clock, how resource
 * and dialog triggers count, when task costs are taken or given back, how a blocked road hides a
 * target, how bonus cooldowns move only with running game time, and which resources outlive a
 * level. Most tests start with LevelTests.Play, which boots, opens the level and closes its
 * briefing and first dialog. They then act through TaskManager, ResourceMarket or event dispatch,
 * and read back state or events collected by Listen.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;
using Host;
using Level;
using Level.Bonuses;
using Level.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Program.Tests.LevelTests;
using GameLevel = Belmera.Game.Level.Level;

namespace Program.Tests
{
    // The rules a level's jobs rest on, in the host's level.
    public class LevelRulesTests
    {
        /// <summary>
        /// Each access looks the object up again by name, so it always reflects the currently open
        /// scene.
        /// </summary>
        private static LevelObject Fire => Game.Find<LevelObject>("Fire");

        private static LevelObject Rubble => Game.Find<LevelObject>("Rubble");

        /// <summary>
        /// The rubble's second task in its current state; its first cost is the rescuer worker
        /// resource read by the task test.
        /// </summary>
        private static Task DigOut => Rubble.CurrentState.Tasks[1];

        /// <summary>
        /// The scene's task queue; tasks added here skip the click and menu path the UI uses.
        /// </summary>
        private static TaskManager Tasks => SceneSingleton<TaskManager>.Instance;

        /// <summary>
        /// The states of both rescuers, in order, so one assertion checks where the whole crew is.
        /// </summary>
        private static string[] Rescuers() => new[] { State("Rescuer 1"), State("Rescuer 2") };

        // Coins for the level; the second dialog they bring up is read at once.
        private static void AddMoney(float count)
        {
            // This adds to the level's own count, the one that Count("Money") reads.
            CurrentLevel.ModifyResourceCount(ResourceMarket.GetResourceInGame("Money"), count);
            // The dialog pauses the level, so without this click the Game.Run calls that follow
            // would not advance any work.
            Game.Do("click Continue");
        }

        [Fact]
        public void StarsFollowTheTimeAndTheBestResultIsKept()
        {
            Game.Start();
            Game.Open("Level 1");
            int Stars(float time)
            {
                // The clock is written through reflection, and each call both computes the stars
                // and records the result in the profile.
                typeof(GameLevel).GetProperty(nameof(GameLevel.CurrentLevelTime)).SetValue(CurrentLevel, time);
                return LevelResultCalculator.CalculateStarsCount();
            }
            // Worked through: 181 s gives 0 stars, 180 s gives 1, 120 s gives 2 and 60 s gives 3.
            // At 60.5 s it is back to 2, so each limit is inclusive.
            Assert.Equal(new[] { 0, 1, 2, 3, 2 }, new[] { Stars(181), Stars(180), Stars(120), Stars(60), Stars(60.5f) });
            // The last call earned only 2, yet the saved result stays at the best value of 3.
            Assert.Equal(3, Game.Profile.GetLevelResult("Level 1").StarsCount);
            Assert.Equal(3, Game.Profile.Stars);
            Game.Profile.GameMode = GameMode.Decentralized;
            // In this mode the time no longer matters: 1000 s still gives 3 stars, and the profile
            // total does not grow past 3.
            Assert.Equal(3, Stars(1000));
            Assert.Equal(3, Game.Profile.Stars);

            // After a restart the saved result is read back as complete, with 3 stars in chapter
            // 1.
            Game.Restart();
            var result = Game.Profile.GetLevelResult("Level 1");
            Assert.Equal((true, 3, 1), (result.Complete, result.StarsCount, result.Chapter));
            Assert.Equal(3, Game.Profile.Stars);
        }

        [Fact]
        public void TriggersCountTheirEvents()
        {
            Game.Start();
            Game.Open("Level 1");
            var parts = Scenes.Asset<Resource>("Parts");
            var fired = new List<ITriggerHandler>();
            // Every trigger firing in the scene is recorded, so each check below counts only its
            // own handler.
            Listen<TriggerHandlerEvent>(e => fired.Add(e.Target));
            void Parts(params float[] deltas)
            {
                foreach (float delta in deltas)
                {
                    CurrentLevel.ModifyResourceCount(parts, delta);
                }
            }

            // A resource trigger fires when the count comes up to its value, not while it stays there.
            var tenParts = Scenes.Asset<ResourceValueTrigger>("Ten parts", ("_resource", parts), ("_resourceCount", 10f)).GetHandler();
            tenParts.Start();
            // The count runs 6, 12, 13, 8, 13. It fires going 6 to 12, stays quiet at 13, drops
            // below at 8 and fires again going 8 to 13, for 2 firings.
            Parts(6, 6, 1, -5, 5);
            Assert.Equal(2, fired.Count(handler => handler == tenParts));

            // An event trigger counts the events that fit and fires at every second one.
            var secondHide = Scenes.Asset<DialogTrigger>("Second hide", ("_neededCount", 2), ("_eventType", DialogEventType.Hide), ("_dialogIndex", 1)).GetHandler();
            secondHide.Start();
            void Dialogs(params (DialogEventType Type, int Index)[] events)
            {
                foreach (var (type, index) in events)
                {
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new DialogEvent(type, index));
                }
            }
            // Only the first event matches (a hide of dialog 1); the show and the hide of dialog 0
            // are ignored, so the count is 1 of 2.
            Dialogs((DialogEventType.Hide, 1), (DialogEventType.Show, 1), (DialogEventType.Hide, 0));
            Assert.DoesNotContain(secondHide, fired);
            // The first hide completes the pair and fires, the second starts a new count, and the
            // third fires again, for 2 firings.
            Dialogs((DialogEventType.Hide, 1), (DialogEventType.Hide, 1), (DialogEventType.Hide, 1));
            Assert.Equal(2, fired.Count(handler => handler == secondHide));
            secondHide.Stop();
            // Once stopped, matching events no longer count.
            Dialogs((DialogEventType.Hide, 1), (DialogEventType.Hide, 1));
            Assert.Equal(2, fired.Count(handler => handler == secondHide));

            // A condition counts its trigger's firings up to its needed count, then stops listening.
            var goal = Scenes.Value<LevelGoal>(("_neededCount", 2), ("_trigger", Scenes.Asset<ResourceValueTrigger>("Five parts", ("_resource", parts), ("_resourceCount", 5f))));
            var counts = new List<int>();
            Listen<LevelConditionEvent>(e =>
            {
                if (e.Target == goal)
                {
                    counts.Add(e.Target.CurrentCount);
                }
            });
            goal.StartListen();
            // The count runs 3, 7, 3, 7, 3, 7. Crossing 5 upward fires at the first two 7s, giving
            // counts 1 and 2; the third crossing comes after the goal has stopped listening and
            // adds nothing.
            Parts(-10, 4, -4, 4, -4, 4);
            Assert.Equal(new[] { 1, 2 }, counts);
            Assert.True(goal.IsComplete);
        }

        [Fact]
        public void TasksTakeTheirCostsOnlyWhenAllCanBePaid()
        {
            Play();
            // The first cost of digging out is the worker resource, which the rescuers stand for.
            var rescuer = (WorkerResource)DigOut.GetCurrentCosts(Rubble).First().Resource;
            var extinguish = Fire.CurrentState.Tasks[0];
            // Neither task is available at the start: digging out still lacks money.
            Assert.False(extinguish.IsTaskAvailable(Rubble));
            Assert.False(DigOut.IsTaskAvailable(Rubble));
            AddMoney(25);
            Assert.True(DigOut.IsTaskAvailable(Rubble));

            // Queuing takes all costs at once: 25 coins fall to 5, so the task costs 20, and both
            // rescuers leave the worker pool and run.
            Tasks.AddTask(Rubble, DigOut);
            Assert.Equal(5, Count("Money"));
            Assert.Equal(0, CurrentLevel.GetResourceCount(rescuer));
            Assert.Equal(new[] { "Run", "Run" }, Rescuers());
            // With no rescuer left in the pool, the fire's task cannot be queued either.
            Assert.False(extinguish.IsTaskAvailable(Fire));

            // A target works on one task at a time.
            Tasks.AddTask(Rubble, DigOut);
            // The second request is ignored, so no second cost is taken.
            Assert.Equal(5, Count("Money"));

            Game.Run(8.5f);
            Assert.Equal("Cleared", Rubble.CurrentStateName);
            // When the work is done both rescuers return to the pool, money rises from 5 to 10 and
            // 5 debris come in.
            Assert.Equal(2, CurrentLevel.GetResourceCount(rescuer));
            Assert.Equal((10, 5), (Count("Money"), Count("Debris")));
        }

        [Fact]
        public void CancellingBeforeTheWorkGivesTheCostsBack()
        {
            Play();
            var work = Rubble.GetComponent<WorkComponent>();
            var events = new List<TaskManagerEventType>();
            Listen<TaskInQueueEvent>(e => events.Add(e.EventSubtype));
            AddMoney(40);
            Tasks.AddTask(Rubble, DigOut);
            Game.Run(1);
            // Cancelled after one second, while the rescuers are still on the way: all 40 coins
            // come back and the rubble stays Blocked.
            Tasks.CancelTask(work.CurrentTask);
            Assert.Equal(40, Count("Money"));
            Assert.Null(work.CurrentTask);
            Assert.Equal("Blocked", Rubble.CurrentStateName);
            Assert.Equal(new[] { "RunToBase", "RunToBase" }, Rescuers());
            Game.Run(1.2f);
            Assert.Equal(new[] { "AtBase", "AtBase" }, Rescuers());
            // Rescuers called back end on the base position, the origin.
            Assert.Equal(Vector3.zero, Game.Find("Rescuer 2").transform.position);

            // Once the work has begun the costs are spent.
            Tasks.AddTask(Rubble, DigOut);
            Game.Run(3);
            Assert.True(work.WorkProgress > 0);
            // After three seconds the work has progress, so cancelling keeps the 20 spent: 40
            // falls to 20. Progress resets to 0 and the work component goes idle.
            Tasks.CancelTask(work.CurrentTask);
            Assert.Equal(20, Count("Money"));
            Assert.Equal((0f, WorkStateType.Idle), (work.WorkProgress, work.CurrentStateType));
            Assert.Equal("Blocked", Rubble.CurrentStateName);
            // Each queue and each cancel sends one event, in order.
            Assert.Equal(new[] { TaskManagerEventType.Added, TaskManagerEventType.REMOVE, TaskManagerEventType.Added, TaskManagerEventType.REMOVE }, events);
        }

        [Fact]
        public void ABlockedRoadLeavesTheTargetOutOfReach()
        {
            Play();
            var house = Game.Find<LevelObject>("House");
            var work = house.GetComponent<WorkComponent>();
            var edges = Game.Find<NavGraphPoint>("Base point").AffectedEdges;
            // Without the second argument no reachable free waypoint is found. With true the
            // blocked way is allowed and the nearest waypoint lies 15 units away.
            Assert.Null(work.GetNearestFreeWaypointWithDistance(edges).point);
            var (waypoint, distance) = work.GetNearestFreeWaypointWithDistance(edges, true);
            Assert.Equal(15, distance);

            // Passing the blocked edge, a marker comes before the first point behind it.
            var path = new Stack<Vector2>();
            SceneSingleton<NavGraph>.Instance.GetPath(edges, waypoint, path, true);
            // The same stack is used for both calls. With true, the float.MaxValue entry marks the
            // crossing onto the blocked edge just before the point at 15.
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(5, 0), new Vector2(10, 0), new Vector2(float.MaxValue, 0), new Vector2(15, 0), new Vector2(15, 0) }, path);
            SceneSingleton<NavGraph>.Instance.GetPath(edges, waypoint, path, false);
            // With false the path does not cross the blocked edge and holds only the origin.
            Assert.Equal(new[] { Vector2.zero }, path);

            Tasks.AddTask(house, house.CurrentState.Tasks[0]);
            // A target out of reach gets no task, and both rescuers stay at base.
            Assert.Null(work.CurrentTask);
            Assert.Equal(new[] { "AtBase", "AtBase" }, Rescuers());
        }

        [Fact]
        public void BonusCooldownRunsOnlyWhileTheLevelRuns()
        {
            Play();
            var button = Game.Find<Button>("Adrenaline");
            var adrenaline = Field<Bonus>(button.GetComponent<BonusButton>(), "_bonus");
            var overtime = Field<Bonus>(Built("Overtime").GetComponent<BonusButton>(), "_bonus");
            var rescuer = Game.Find<NavGraphAgent>("Rescuer 1");
            // Thirty paused seconds do not count toward the cooldown, so the button is still off.
            Game.Do("click Menu", "wait 30");
            Assert.False(button.interactable);
            Game.Do("click Resume", "wait 2");
            // Shortening the Overtime cooldown by 19 s leaves Adrenaline's untouched. Only after 2
            // running seconds plus 19 taken off its own does Adrenaline become ready.
            BonusButton.Decrease(19, overtime);
            Game.Run(0.1f);
            Assert.False(button.interactable);
            BonusButton.Decrease(19, adrenaline);
            Game.Run(0.1f);
            Assert.True(button.interactable);

            // An active bonus is not shortened, and neither it nor its button runs while paused.
            Game.Do("click Adrenaline");
            // A decrease during the active phase does not end the bonus early.
            BonusButton.Decrease(100, adrenaline);
            // 20 paused seconds do not count, so after 9.5 running seconds the speed is still
            // doubled; 0.7 s more passes the 10 s and the speed returns to 1.
            Game.Do("click Menu", "wait 20", "click Resume", "wait 9.5");
            Assert.Equal(2f, rescuer.SpeedBonus);
            Game.Run(0.7f);
            Assert.Equal(1f, rescuer.SpeedBonus);
            Game.Run(1);
            // The cooldown begins after the bonus ends, so the button is still off.
            Assert.False(button.interactable);

            // Game time is already scaled: at double speed the 20 s cooldown takes 10 s.
            Time.timeScale = 2;
            // About 0.2 + 1 s have passed at normal speed since the bonus ended. Six seconds at
            // double speed add 12 game seconds, for about 13.2 of 20; 4.5 s more adds 9 and passes
            // 20.
            Game.Run(6);
            Assert.False(button.interactable);
            Game.Run(4.5f);
            Assert.True(button.interactable);
        }

        [Fact]
        public void PersistentResourcesOutliveTheLevelLevelResourcesDoNot()
        {
            Play();
            var medals = Scenes.Asset<Resource>("Medals", ("_persistent", true));
            var money = ResourceMarket.GetResourceInGame("Money");
            // A persistent resource's saved value is replaced, 3 then 5 leaves 5, while the level
            // resource adds up, 4 plus 4 is 8. Persistent saving leaves the level count of medals
            // at 0.
            ResourceMarket.SaveResource(medals, 3);
            ResourceMarket.SaveResource(medals, 5);
            ResourceMarket.SaveResource(money, 4);
            ResourceMarket.SaveResource(money, 4);
            Assert.Equal((5, 8), (ResourceMarket.GetResource(medals), ResourceMarket.GetResource(money)));
            Assert.Equal(0, CurrentLevel.GetResourceCount(medals));

            // Converting 2 medals into 6 money leaves 3 and 14. Asking for 4 when only 3 are left
            // fails and changes nothing.
            Assert.True(ResourceMarket.Convert(medals, 2, money, 6));
            Assert.False(ResourceMarket.Convert(medals, 4, money, 1));
            Assert.Equal((3, 14), (ResourceMarket.GetResource(medals), ResourceMarket.GetResource(money)));

            // A new level starts money at 0 in both stores, while the persistent medals keep 3.
            Game.Open("Level 2");
            Assert.Equal(0, ResourceMarket.GetResource(money));
            Assert.Equal(0, Count("Money"));
            Assert.Equal(3, ResourceMarket.GetResource(medals));
        }
    }
}
