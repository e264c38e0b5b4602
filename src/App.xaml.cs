using System.Windows;

namespace WarriorsLauncher;

public partial class App : Application
{
}
