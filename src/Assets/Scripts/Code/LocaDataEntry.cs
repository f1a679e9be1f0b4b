[System.Serializable]
public class LocaDataEntry {
	public string Key = string.Empty;
	public string English = string.Empty;
	public string German = string.Empty;
	public string French = string.Empty;
	public string Spanish = string.Empty;
	public string Italian = string.Empty;
	public string Russian = string.Empty;
	public string Chinese = string.Empty;
	public string Japanese = string.Empty;

	// string.Empty means "no translation": Utils then keeps the original text.
	public string GetStringByLanguage(ELanguage language) {
		switch(language) {
			case ELanguage.English: return English;
			case ELanguage.German: return German;
			case ELanguage.French: return French;
			case ELanguage.Spanish: return Spanish;
			case ELanguage.Italian: return Italian;
			case ELanguage.Russian: return Russian;
			case ELanguage.Chinese: return Chinese;
			case ELanguage.Japanese: return Japanese;
			default: return string.Empty;
		}
	}
}
