// Stand-in for the Unity engine: the other stand-ins (Plugins, Device) and the host read the player's input state.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Plugins")]
[assembly: InternalsVisibleTo("host")]
[assembly: InternalsVisibleTo("tests")]
