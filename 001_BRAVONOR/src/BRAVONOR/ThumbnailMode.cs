/// <summary>
/// How imcontrol.MakeThumbnail fits a picture into the asked size.
/// </summary>
public enum ThumbnailMode
{
    Width,
    Height,
    Cut
}
