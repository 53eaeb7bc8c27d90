namespace Main
{
	public static class ProjectConstant
	{
		/// <summary>
		/// Stored in the profile's GameMode as an int; Easy matches GameMode.Decentralized.
		/// </summary>
		public enum Difficulty
		{
			Easy = 0,
			Normal = 1
		}
	}
}
