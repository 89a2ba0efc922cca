// The scene table (the host, as Unity's scenes and prefabs do) and the tests fill and read the scripts that the game
// keeps internal (the last boss and its parts).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Host")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
