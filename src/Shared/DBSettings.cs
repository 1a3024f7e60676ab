namespace Bralerio.Shared.VMGold
{
	/// <summary>
	/// Names used to build the three-part names (database.owner.object) of VMGold's objects.
	/// </summary>
	public static class DBSettings
	{
		public const string DBObjectOwner = "dbo";

		public static string AppDBName(string dbInUse)
		{
			return dbInUse;
		}
	}
}
