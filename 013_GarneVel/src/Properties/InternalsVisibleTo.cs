using System.Runtime.CompilerServices;

// The app's tests reach its internal metric and dependency pieces (tests/DesktopApp.Tests).
[assembly: InternalsVisibleTo("DesktopApp.Tests")]
