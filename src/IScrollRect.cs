/// <summary>
/// Told by ScrollRectCenterProxy which item is centred.
/// </summary>
public interface IScrollRect
{
    void OnCenter(int index);
}
