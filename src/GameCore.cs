/// <summary>
/// The GameCore namespace, which several scripts import. Its classes come with the balance book;
/// until then it is declared empty so the imports resolve.
/// </summary>
namespace GameCore
{
}
