using System.Runtime.CompilerServices;

// The tests check the framework's internal rules (parameter building, database type).
[assembly: InternalsVisibleTo("D9.Tests")]
