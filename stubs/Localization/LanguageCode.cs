// Stand-in for the localisation package's language codes (two-letter codes; EN is the default language).
public enum LanguageCode
{
	EN,
	AR,
	DE,
	ES,
	FR,
	IT,
	JA,
	KO,
	NL,
	PL,
	PT,
	RU,
	SV,
	TR,
	ZH,
}
