// Declares the namespace QuareVia.UserInterface, which Dungeon/Nest.cs imports; nothing in it is
// used yet.
namespace QuareVia.UserInterface
{
}
