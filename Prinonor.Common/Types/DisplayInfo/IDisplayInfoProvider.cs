/*
 * Reports the display's current orientation, height, width and density.
 */
namespace Prinonor.Common.Types.DisplayInfo
{
  public interface IDisplayInfoProvider
  {
    ScreenOrientation Orientation { get; }
    double Height { get; }
    double Width { get; }
    double Density { get; }
  }

  public enum ScreenOrientation
  {
    /// <summary>
    /// Unknown sits at -1, below the 0 to 270 range the known orientations use.
    /// </summary>
    Unknown = -1,
    Portrait = 0,
    LandscapeLeft = 90,
    PortraitUpsideDown = 180,
    LandscapeRight = 270
  }
}
