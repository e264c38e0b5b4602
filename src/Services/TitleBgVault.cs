using System.IO;
using System.Windows.Media.Imaging;

namespace WarriorsLauncher.Services;

/// <summary>
/// Frames of the Home background loop, embedded under Assets/title and played in name order. The
/// clip's art is missing, so two blank placeholder frames ship in its place.
/// </summary>
public static class TitleBgVault
{
    private const string Prefix = "WarriorsLauncher.Assets.title.";
    private static readonly object Gate = new();
    private static IReadOnlyList<BitmapImage>? _frames;

    public static int Fps => 10;

    /// <summary>Loaded once under Gate; each frame is decoded at load and frozen.</summary>
    public static IReadOnlyList<BitmapImage> Frames
    {
        get
        {
            lock (Gate)
            {
                if (_frames is not null)
                    return _frames;

                var assembly = typeof(TitleBgVault).Assembly;
                var frames = new List<BitmapImage>();
                foreach (string name in assembly.GetManifestResourceNames()
                             .Where(n => n.StartsWith(Prefix, StringComparison.Ordinal))
                             .OrderBy(n => n, StringComparer.Ordinal))
                {
                    using Stream stream = assembly.GetManifestResourceStream(name)!;
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                    frames.Add(image);
                }

                _frames = frames;
                return _frames;
            }
        }
    }
}
