using System.IO;
using System.Runtime.InteropServices;

namespace WarriorsLauncher.Services;

/// <summary>
/// Small kernel32 wrapper for creating NTFS hard links.
/// </summary>
internal static class HardLink
{
    /// <summary>
    /// SetLastError keeps the Win32 error readable through Marshal.GetLastWin32Error after a failed
    /// call.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CreateHardLinkW(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

    /// <summary>Creates newPath as a hard link to existingPath. Throws on failure.</summary>
    public static void CreateHardLink(string newPath, string existingPath)
    {
        // The new path comes first and the existing file second; a zero pointer means default
        // security.
        if (!CreateHardLinkW(newPath, existingPath, IntPtr.Zero))
            throw new IOException($"CreateHardLink failed for {newPath}");
    }
}
