/*
 * Declares the achievement identifiers as integer enum members.
 */
using Belmera.Common.Achievements;
using UnityEngine.SocialPlatforms;

public enum Achievements
{
/// <summary>
/// Numbering starts at 1 and each later member adds one, so achievement_20animals is 16.
/// </summary>
achievement_chapter1 = 1,
achievement_chapter2,
achievement_chapter3,
achievement_chapter4,
achievement_chapter5,
achievement_chapter6,
achievement_100buildings,
achievement_money100,
achievement_money200,
achievement_money300,
achievement_level10_epic  ,
achievement_20fire,
achievement_20marauders,
achievement_20dog,
achievement_20boat,
achievement_20animals
}
