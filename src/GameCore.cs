/// <summary>
/// The GameCore namespace, which several scripts import: declared empty so the imports resolve.
/// </summary>
namespace GameCore
{
}
