using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ZallaLor.Client.Desktop.Tests")]
