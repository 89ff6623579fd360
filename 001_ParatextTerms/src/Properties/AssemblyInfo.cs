using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ParatextTerms.Tests")]
