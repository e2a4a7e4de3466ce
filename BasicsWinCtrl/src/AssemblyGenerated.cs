using System.Reflection;
using System.Runtime.CompilerServices;

using BasicsWinCtrl;

[assembly: AssemblyCompany("Bravavex OBDAREL")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright © 2018-2025 Bravavex OBDAREL")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyFileVersion("5.0.9159.19426")]
[assembly: AssemblyInformationalVersion("5.0.9159.19426")]
[assembly: AssemblyProduct("AdMatBasicsWinCtrl")]
[assembly: AssemblyTitle("TO2Lib")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("5.0.9159.19426")]
