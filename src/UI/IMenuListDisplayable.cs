public interface IMenuListDisplayable
{
    string GetName();

    string GetIcon();

    string GetInfoText();

    string GetIconInfo();
}
