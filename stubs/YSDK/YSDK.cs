// Stands in for the Tencent YSDK plug-in: TencentDelegate names its namespace and calls none of its members.
namespace YSDK
{
}
