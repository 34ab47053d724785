using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("MacroWorks 3.1")]
[assembly: AssemblyDescription("MacroWorks 3.1 for X-keys")]
[assembly: AssemblyCompany("Example Vendor")]
[assembly: AssemblyProduct("MacroWorks 3.1")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("3.1.0.0")]
[assembly: AssemblyFileVersion("3.1.0.0")]
