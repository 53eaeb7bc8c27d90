/*
 * Trigger asset that matches BonusButtonEvent instances by their bonus. It supplies a
 * BonusButtonTriggerHandler built from its needed count and event type, with itself as the owning
 * trigger.
 */
using System;
using System.Collections.Generic;
using Level.Dialogs;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using UnityEngine;

namespace Level.Bonuses
{
    [CreateAssetMenu(menuName = "EmergencyCrew/Trigger/Bonus trigger", fileName = "BonusTrigger")]
    public class BonusButtonTrigger : Trigger<BonusButtonEvent, BonusButtonEventType, Bonus>
    {
        [SerializeField] private List<Bonus> _possibleBonuses;

        public override ITriggerHandler GetHandler()
        {
            return new BonusButtonTriggerHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(BonusButtonEvent triggerEvent,
            TriggerHandler<BonusButtonEvent, BonusButtonEventType, Bonus> triggerHandler)
        {
            return ContainsBonus(triggerEvent.Target);
        }

        public bool ContainsBonus(Bonus bonus)
        {
            // An empty list matches every bonus; otherwise the event's bonus must appear in the
            // list.
            return _possibleBonuses.Count == 0 || _possibleBonuses.Contains(bonus);
        }
    }
}
