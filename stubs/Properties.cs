// Lets the tests reach the stand-ins' test switches (the store's paid mode).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
