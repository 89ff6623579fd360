using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("HelpEditor.Tests")]
