// Stand-in for UniRx (not available): the value of an event that carries nothing.
namespace UniRx
{
    public struct Unit
    {
    }
}
