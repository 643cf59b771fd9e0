// Stand-in support (no such type in the SDKs): the SDKs' static events live as long as the process, while the
// objects that listen to them are destroyed with their engine world (the tests reset it for each new run of the
// app). A listener on a destroyed object is dropped instead of being called.
using System;

static class SdkEvents
{
    /// <summary>Drops the listeners whose object is destroyed and returns the others, null when none is left.</summary>
    public static T Live<T>(ref T handlers) where T : Delegate
    {
        if (handlers == null) return null;
        Delegate live = null;
        foreach (Delegate h in handlers.GetInvocationList())
            if (!(h.Target is UnityEngine.Object o) || o != null)
                live = Delegate.Combine(live, h);
        handlers = (T)live;
        return handlers;
    }
}
