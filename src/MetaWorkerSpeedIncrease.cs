/*
 * Once at Start, activates Bonus assets for six upgrade lines according to their saved levels.
 * Each line builds up: level 1 activates its first bonus, level 2 adds the second, and level 3 or
 * higher adds both third-tier bonuses. So level 2 activates two bonuses and level 3 activates
 * four.
 */
using UnityEngine;
using Belmera.Game.Bonuses;
using Belmera.Game.Conditions;

public class MetaWorkerSpeedIncrease : MonoBehaviour
{
    /// <summary>
    /// Each line has four bonuses: one each for tiers 1 and 2 and two for tier 3. All must be
    /// assigned, because each is called without a null check.
    /// </summary>
    [SerializeField] private Bonus _rescuer1;
    [SerializeField] private Bonus _rescuer2;
    [SerializeField] private Bonus _rescuer3_1;
    [SerializeField] private Bonus _rescuer3_2;
    [SerializeField] private Bonus _medic1;
    [SerializeField] private Bonus _medic2;
    [SerializeField] private Bonus _medic3_1;
    [SerializeField] private Bonus _medic3_2;
    [SerializeField] private Bonus _fireman1;
    [SerializeField] private Bonus _fireman2;
    [SerializeField] private Bonus _fireman3_1;
    [SerializeField] private Bonus _fireman3_2;
    [SerializeField] private Bonus _policeman1;
    [SerializeField] private Bonus _policeman2;
    [SerializeField] private Bonus _policeman3_1;
    [SerializeField] private Bonus _policeman3_2;
    [SerializeField] private Bonus _dog1;
    [SerializeField] private Bonus _dog2;
    [SerializeField] private Bonus _dog3_1;
    [SerializeField] private Bonus _dog3_2;
    [SerializeField] private Bonus _ranger1;
    [SerializeField] private Bonus _ranger2;
    [SerializeField] private Bonus _ranger3_1;
    [SerializeField] private Bonus _ranger3_2;

    private void Start()
    {
        // A level of 0 or below activates nothing for the line. The checks are separate ifs, not
        // else-ifs, so lower tiers stay active when higher ones are added.
        var rescuer = ResourceMarket.GetPersistentResource("MetaRescuer");
        if (rescuer > 0)
        {
            _rescuer1.Activate();
        }
        if (rescuer > 1)
        {
            _rescuer2.Activate();
        }
        if (rescuer > 2)
        {
            _rescuer3_1.Activate();
            _rescuer3_2.Activate();
        }
        
        // Lines are read in the order rescuer, medic, fireman, policeman, dog, ranger, and their
        // Activate calls happen in that order.
        var medic = ResourceMarket.GetPersistentResource("MetaMedic");
        if (medic > 0)
        {
            _medic1.Activate();
        }
        if (medic > 1)
        {
            _medic2.Activate();
        }
        if (medic > 2)
        {
            _medic3_1.Activate();
            _medic3_2.Activate();
        }
        
        var fireman = ResourceMarket.GetPersistentResource("MetaFireman");
        if (fireman > 0)
        {
            _fireman1.Activate();
        }
        if (fireman > 1)
        {
            _fireman2.Activate();
        }
        if (fireman > 2)
        {
            _fireman3_1.Activate();
            _fireman3_2.Activate();
        }
        
        var policeman = ResourceMarket.GetPersistentResource("MetaPoliceman");
        if (policeman > 0)
        {
            _policeman1.Activate();
        }
        if (policeman > 1)
        {
            _policeman2.Activate();
        }
        if (policeman > 2)
        {
            _policeman3_1.Activate();
            _policeman3_2.Activate();
        }
        
        var dog = ResourceMarket.GetPersistentResource("MetaDog");
        if (dog > 0)
        {
            _dog1.Activate();
        }
        if (dog > 1)
        {
            _dog2.Activate();
        }
        if (dog > 2)
        {
            _dog3_1.Activate();
            _dog3_2.Activate();
        }
        
        // Each level is read only once, so a level bought later takes effect only when this
        // component starts again.
        var ranger = ResourceMarket.GetPersistentResource("MetaRanger");
        if (ranger > 0)
        {
            _ranger1.Activate();
        }
        if (ranger > 1)
        {
            _ranger2.Activate();
        }
        if (ranger > 2)
        {
            _ranger3_1.Activate();
            _ranger3_2.Activate();
        }
    }
}
