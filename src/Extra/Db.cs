/// <summary>
/// Enums for scene weather, user sex and user type; worm shares insect's value.
/// </summary>
public enum SceneWeatherType
{
	none,
	hot,
	cold,
	stone,
	water,
	insect,
	worm = insect,
	reverse,
	dark,
	illusion,
	seal
}

public enum TGTUserSex
{
	TGTSexMale,
	TGTSexFemale,
	TGTSexUnknown
}

public enum TGTUserType
{
	TGTTypeAnonymous,
	TGTTypeRegistered
}
