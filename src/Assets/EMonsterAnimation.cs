public enum EMonsterAnimation
{
}
