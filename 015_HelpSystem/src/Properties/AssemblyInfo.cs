using System.Runtime.CompilerServices;

// The help editor (014) builds on the help system's internal classes (HelpManagerBase, HelpDataItem, ...).
[assembly: InternalsVisibleTo("HelpEditor")]
[assembly: InternalsVisibleTo("HelpSystem.Tests")]
// The help editor's tests make its topics (HelpDataItem) as the editor does.
[assembly: InternalsVisibleTo("HelpEditor.Tests")]
