// Stand-in for the A* Pathfinding package (not the package): src/ only names the namespace in a using line.
namespace Pathfinding
{
    internal static class Placeholder { }
}
