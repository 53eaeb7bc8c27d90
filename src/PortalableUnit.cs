/*
 * Tracks two things about a unit as four combined states: whether a runner speed bonus boosts it
 * and whether it is inside a portal. It sets the NavGraphAgent's speed when the unit enters and
 * leaves a portal. Portal triggers call Enter and Exit, bonus events arrive at OnBonusEvent, and
 * the State setter switches the animation when the portal part of the state changes. Start must
 * run first, because it caches the agent and records the starting speed as normalSpeed.
 */
using System;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.NavGraph;
using Belmera.Utils.Singleton;
using UnityEngine;

public class PortalableUnit : MonoBehaviour
{
    private enum UnitState
    {
        Normal,
        Boosted,
        InPortal,
        BoostedInPortal
    }

    /// <summary>
    /// Speed cap inside a portal. Entering from Normal sets exactly this value; entering from
    /// Boosted caps the multiplied speed at it.
    /// </summary>
    private const int MAX_SPEED = 8;

    private UnitState state;
    private UnitState State
    {
        get { return state; }
        // Plays AtBase only when going into a portal and Run only when coming out; changes that
        // only toggle the boost leave the animation alone. The checks read the old value, so the
        // assignment must come last.
        set
        {
            if ((state == UnitState.Normal && (value == UnitState.InPortal)) ||
                (state == UnitState.Boosted && (value == UnitState.BoostedInPortal)) )
            {
                animator.Play("AtBase");
            }

            if ((state == UnitState.InPortal && value == UnitState.Normal) ||
                (state == UnitState.BoostedInPortal && value == UnitState.Boosted))
            {
                animator.Play("Run");
            }

            state = value;
        }

    }

    private NavGraphAgent agent;

    private Animator animator;

    /// <summary>
    /// Speed restored on leaving a portal unboosted, read from the agent once in Start.
    /// </summary>
    private float normalSpeed;
    /// <summary>
    /// Speed restored on leaving a portal boosted; zero means no value has been recorded yet.
    /// </summary>
    private float boostedSpeed;

    private void Start()
    {
        normalSpeed = 0;
        boostedSpeed = 0;
        agent = GetComponent<NavGraphAgent>();
        animator = GetComponent<Animator>();
        normalSpeed = agent.Speed;
        SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
    }

    private void OnDestroy()
    {
        SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
    }

    private void OnBonusEvent(BonusEvent obj)
    {
        if (!(obj.Target is RunnerSpeedBonus))
        {
            return;
        }
        
        if (obj.EventSubtype == BonusEventType.Activated)
        {
            switch (State)
            {
                case UnitState.Normal:
                    State = UnitState.Boosted;
                    // Only the first activation records the speed. Later ones keep the earlier
                    // value unless Enter overwrites it.
                    if (boostedSpeed == 0)
                    {
                        boostedSpeed = agent.Speed;
                    }
                    break;
                case UnitState.InPortal:
                    State = UnitState.BoostedInPortal;
                    if (boostedSpeed == 0)
                    {
                        // Inside a portal the agent runs at portal speed, so the unboosted speed
                        // is the only known value to fall back on.
                        boostedSpeed = normalSpeed;
                    }
                    break;
            }
        }
        else
        {
            switch (State)
            {
                case UnitState.Boosted:
                    State = UnitState.Normal;
                    break;
                case UnitState.BoostedInPortal:
                    State = UnitState.InPortal;
                    break;
            }
        }
    }

    public void Enter()
    {
        // Calling Enter while already in a portal matches no case and changes nothing, so repeated
        // entries are ignored.
        switch (State)
        {
            case UnitState.Normal:
                agent.Speed = MAX_SPEED;
                State = UnitState.InPortal;
                break;
            case UnitState.Boosted:
                boostedSpeed = agent.Speed;
                
                // The pre-portal speed is saved first so Exit can restore it. Example: speed 5
                // with SpeedBonus 1.5 gives 7.5, while speed 6 would give 9 and is capped to 8.
                agent.Speed = Math.Min(MAX_SPEED, agent.SpeedBonus * agent.Speed);
                State = UnitState.BoostedInPortal;
                break;
        }
    }

    public void Exit()
    {
        // Calling Exit outside a portal matches no case and changes nothing.
        switch (State)
        {
            case UnitState.InPortal:
                agent.Speed = normalSpeed;
                State = UnitState.Normal;
                break;
            case UnitState.BoostedInPortal:
                agent.Speed = boostedSpeed;
                State = UnitState.Boosted;
                break;
        }
    }
}
