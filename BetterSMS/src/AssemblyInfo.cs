using System.Reflection;

#region VERSION

[assembly: AssemblyVersion("1.2.*")]

#endregion VERSION
