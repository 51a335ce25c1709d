// Empty shells of WPF classes, for Mono to load the tested classes that name them (see the csproj).
namespace System.Windows
{
    public class Application : System.Windows.Threading.DispatcherObject { }

    public class FrameworkElement : DependencyObject { }

    public class Window : FrameworkElement { }
}

namespace System.Windows.Controls
{
    public class Page : System.Windows.FrameworkElement { }

    public class UserControl : System.Windows.FrameworkElement { }
}
