using System.Reflection;

// The program's description, which frmAbout reads (AssemblyHelper.Product, AssemblyHelper.Copyright).
[assembly: AssemblyTitle("DraroDor")]
[assembly: AssemblyProduct("DraroDor")]
[assembly: AssemblyCopyright("Copyright © MiteVo")]
