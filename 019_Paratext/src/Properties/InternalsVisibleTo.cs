[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ParatextTools.Tests")]
