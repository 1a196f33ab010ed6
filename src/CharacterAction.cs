/*
 * Describes a named action set in the inspector: the legacy clip to play, how to blend it, and
 * which GameObjects get a broadcast message when Act runs.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterAction
{
    public string name;
    public string animationName;
    public float blendTime;
    public bool interrupt;
    public bool mustEnd;
    public float speed = 1; // animation playback speed
    public AnimationEvent[] events;

    public void Act()
    {
        foreach (AnimationEvent e in events)
        {
            e.go.BroadcastMessage(e.functionName);
        }
    }


    [Serializable]
    public class AnimationEvent
    {
        public GameObject go;
        public string functionName;
        public float delay = 0;
    }
}
