public enum ELanguage
{
	English,
	Chinese,
	French,
	German,
	Italian,
	Russian,
	Spanish,
	Japanese,
	Unknown
}
