using System;
using UnityEngine;

// Stand-in for UniRx (not available): the Update trigger, as the game uses it (one call, whose result it does
// not use). The observable sends nothing here; a subscription to it does nothing.
namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            return NoUpdates.Instance;
        }

        private sealed class NoUpdates : IObservable<Unit>, IDisposable
        {
            public static readonly NoUpdates Instance = new NoUpdates();

            public IDisposable Subscribe(IObserver<Unit> observer)
            {
                return this;
            }

            public void Dispose()
            {
            }
        }
    }
}
