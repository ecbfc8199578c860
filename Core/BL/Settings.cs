/*
 * Settings declares only an empty constructor and carries no data.
 */
namespace Core.BL
{
	public class Settings
	{
		public Settings()
		{

		}
	}
}
