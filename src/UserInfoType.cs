/// <summary>
/// Indexes of msystem.LoadUserData.
/// </summary>
public enum UserInfoType
{
	COIN = 1,
}
