// Stand-in for I2 Localization: the base of the game's persistent storage (src/I2/Loc/I2CustomPersistentStorage.cs); nothing calls into it.
namespace I2.Loc
{
	public class I2BasePersistentStorage
	{
	}
}
