// Stands in for the MilkDrop library: CamerEvent names the namespace and uses none of its members.
namespace MilkDrop
{
}
