// Stand-in support (no such type in the SDKs): the SDKs' static events live as long as the process, while the
// objects that listen to them are destroyed with their engine world (the tests reset it for each new run of the
// app). A listener on a destroyed object is dropped instead of being called. A service's answer comes on a later
// frame, as over a network: an object of the stand-ins' own (SdkAnswers) runs it there.
using System;
using System.Collections.Generic;
using UnityEngine;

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

    static Answers _answers;

    /// <summary>Runs the answer on a later frame; an answer still due when its engine world ends goes with it.</summary>
    public static void Later(Action answer)
    {
        if (_answers == null)
        {
            GameObject go = new GameObject("SdkAnswers");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _answers = go.AddComponent<Answers>();
        }
        _answers.Due.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
    }

    class Answers : MonoBehaviour
    {
        public readonly List<KeyValuePair<int, Action>> Due = new List<KeyValuePair<int, Action>>();

        void Update()
        {
            foreach (KeyValuePair<int, Action> answer in Due.FindAll(a => a.Key < Time.frameCount))
            {
                Due.Remove(answer);
                answer.Value();
            }
        }
    }
}
