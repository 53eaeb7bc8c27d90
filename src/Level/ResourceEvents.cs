/*
 * NoResourceEvent carries the resource that fell short; the context menu dispatches it with
 * NO_RESOURCE for each unaffordable cost. ResourcesEnum fixes its values explicitly from 1 to 8.
 */
using Belmera.Common.Events;
using Belmera.Game.Resources;

// События, связанные с Resources
namespace Level
{
    public enum NoResourceEventType
    {
        NO_RESOURCE, STOP_BLINK
    }

    public class NoResourceEvent : BaseEvent<NoResourceEventType, Resource>
    {
        public NoResourceEvent(NoResourceEventType subtype, Resource target)
        {
            Target = target;
            EventSubtype = subtype;
        }
    }

    public enum ResourcesEnum
    {
        DEBRIS = 1,
        WOOD = 2,
        GIRDERS = 3,
        MRE = 4,
        HOT_FOOD = 5,
        FUEL = 6,
        DOG_FOOD = 7,
        MONEY = 8
    }
}
