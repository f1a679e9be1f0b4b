public enum EGender
{
	Male,
	Female
}
