public enum AbyssSceneAttributeType
{
	none,
	hot,
	cold,
	stone,
	water,
	insect,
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
