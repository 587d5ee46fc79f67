using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("D9.Tests")]
