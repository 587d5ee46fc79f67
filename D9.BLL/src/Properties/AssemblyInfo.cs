using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("D9.Tests")]

// The web pages call internal members of the business classes (ProductionTemplateBLL.hasName,
// initDraftData), so the business layer shows its internals to the web application.
[assembly: InternalsVisibleTo("D9")]
