/*
 * Enum of meta event identifiers, three numbered values each for ship and truck.
 */
using Belmera.Common.Events;

public enum MetaEventType
{
    META_SHIP_1,
    META_SHIP_2,
    META_SHIP_3,
    META_TRUCK_1,
    META_TRUCK_2,
    META_TRUCK_3
}
