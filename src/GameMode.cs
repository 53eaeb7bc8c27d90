/// <summary>
/// Values of the profile's int GameMode; Decentralized is the easy mode (always three stars).
/// </summary>
public static class GameMode
{
    public const int Decentralized = 0;
}
