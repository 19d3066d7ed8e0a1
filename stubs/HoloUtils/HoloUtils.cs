// Stands in for Holoville's HoloUtils library: WheelMask and UIOnline name the namespace and use none of its members.
namespace HoloUtils
{
}
